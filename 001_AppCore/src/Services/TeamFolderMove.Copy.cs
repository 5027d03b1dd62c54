/*
 * Partial class piece with two wrappers that differ only in which IO service copy method they hand
 * to TryCopyFolderBase; both return its result unchanged.
 */
namespace App.Core.Services;

public partial class TeamfolderFeatureSyncFolderService
{
    private TeamfolderChangeResult TryCopyFolder(string oldSyncFolderPath, string newSyncFolderPath)
    {
        return TryCopyFolderBase(oldSyncFolderPath, newSyncFolderPath, _ioService.CopyFolder);
    }

    private TeamfolderChangeResult TryCopyFolderWithOverwrite(string oldSyncFolderPath, string newSyncFolderPath)
    {
        return TryCopyFolderBase(oldSyncFolderPath, newSyncFolderPath, _ioService.CopyFolderWithOverwrite);
    }
}
