/*
 * Checks a target folder against the old path and the size needed for remote content.
 */
namespace App.Core.Services;

public interface ISyncFolderValidator
{
    SyncFolderValidateResult ValidateSyncFolder(string targetFolder, string oldFolderPath, long requiredSizeForRemoteContent);
}
