/*
 * Connects a WebDAV drive letter with a user name and a SecureString password, returning a
 * WNetError result.
 */
using System.Security;
using Common.WebDav;

namespace App.Core.WebDav.Configuration.WebDavConnectionStrategy;

public interface IWebDavConnectionStrategy
{
    WNetError CreateWebDavConnection(char driveLetter, string userName, SecureString password);
}
