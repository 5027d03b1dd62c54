/*
 * Manages the current user's WebDAV setup. It checks whether one exists, saves it with a drive
 * letter and a SecureString password, and returns the config and password config as a tuple. It
 * also deletes the setup, remaps the drive, and creates or deletes the mapped drive, where
 * isAutoStartup defaults to false.
 */
using System.Security;
using Common.DB.Models;

namespace App.Core.WebDav.Configuration;

public interface IWebDavManager
{
    bool IsWebDavConfiguredForCurrentUser();

    void SaveWebDavConfiguration(string driveLetter, SecureString password, bool savePassword);

    void DeleteWebDavConfigurationForCurrentUser();
    (WebDavConfig, WebDavPwConfig) GetWebDavConfigurationForCurrentUser();
    void ReMapDrive();
    void CreateWebDavDrive(string driveLetter, SecureString password, bool savePassword, bool isAutoStartup = false);
    void DeleteWebDavDriveForCurrentUser();
}
