/*
 * Holds the names of remote backup folders to skip, matching a name after lowercasing it.
 */
using System.Collections.Generic;

namespace App.Core.BackupAndRestore;

public class BackupFolderBlacklist : IBackupFolderBlacklist
{
    private readonly List<string> _blackList = new()
    {
        ".trash"
    };

    public bool Contains(string expression)
    {
        return _blackList.Contains(expression.ToLower());
    }
}
