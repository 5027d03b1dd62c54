/*
 * Answers whether a given expression is on the backup folder blacklist.
 */
namespace App.Core.BackupAndRestore;

public interface IBackupFolderBlacklist
{
    bool Contains(string expression);
}
