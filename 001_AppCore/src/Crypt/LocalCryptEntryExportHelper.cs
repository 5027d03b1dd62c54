/*
 * Exposes only the synced container count, read straight from the local snapshot repository on
 * each call.
 */
using Core.DB;
namespace App.Core.Crypt;
public class LocalCryptEntryExportHelper : ILocalCryptEntryExportHelper
{
    private readonly ILocalSnapshotRepository _localSnapshotRepository;
    public LocalCryptEntryExportHelper(ILocalSnapshotRepository localSnapshotRepository)
    {
        _localSnapshotRepository = localSnapshotRepository;
    }
    public int GetSyncedContainerCount()
    {
        return _localSnapshotRepository.GetSyncedContainerCount();
    }
}
