/*
 * Answers, for each path, whether the shell may show the to-sync, in-sync or failed icon, each
 * with a Crypt variant. It also returns one bool per menu check for a selection inside a folder.
 */
using Common.Infrastructure;
using Crypt;

namespace App.Core.Services;

[NoIocRegistrationRequired]
public interface IShellDisplayController
{
    bool CanShowToSyncIcon(string path);
    bool CanShowToSyncIconForCrypt(string path);
    bool CanShowInSyncIcon(string path);
    bool CanShowInSyncIconForCrypt(string path);
    bool CanShowFailedIcon(string path);
    bool CanShowFailedIconForCrypt(string path);
    bool[] CanShowMenu(string[] selectedPaths, string folderPath);
}
