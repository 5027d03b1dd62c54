/*
 * Applies a remote file change to the local file, then writes the new state of both the local and
 * cloud records to the sync data store. UpdateFileLocally chooses one of two paths. If the local
 * record has no Luid, the content is patched into a cache file, and the file service moves it to
 * the API local path. Otherwise a modify strategy updates the file in place, and its last-write
 * time is set from the API modification time. Both paths set localMember.Size from the strategy.
 * UpdateLocal and UpdateCloud then copy Chash, time and size, recompute Mhash and persist each
 * record.
 */
using Common;
using Common.Adapter;
using Common.DB.Models;
using Core.Services;
using Microsoft.Extensions.Logging;
using Sync.Persistence;
using Sync.SyncTemplates;
using System.Threading;

namespace Sync.Services;

public class RemoteToLocalService : IRemoteToLocalService
{
    private readonly IFile _file;

    private readonly IFileService _fileService;

    private readonly IHashSyncService _hashSyncService;

    private readonly ISyncDataStore _syncDataStore;

    private readonly ISyncStrategyFactory _syncStrategyFactory;

    public RemoteToLocalService(
        IFileService fileService,
        ISyncDataStore syncDataStore,
        IHashSyncService hashSyncService,
        IFile file,
        ISyncStrategyFactory syncStrategyFactory)
    {
        _fileService = fileService;
        _syncDataStore = syncDataStore;
        _syncStrategyFactory = syncStrategyFactory;
        _hashSyncService = hashSyncService;
        _file = file;
    }

    public async Task UpdateFileLocally(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember, CancellationToken ct)
    {
        // The two update calls below run only if the file work returns without throwing, so a
        // failed transfer leaves both stored records as they were and the cloud record keeps its
        // pending transfer state.
        if (IsInterruptedR2LCreate(localMember))
        {
            await R2LModifyInterruptedR2LCreate(apiMember, localMember, cloudMember, ct);
        }
        else
        {
            await R2LModify(apiMember, localMember, ct);
        }

        UpdateLocal(apiMember, localMember);
        // UpdateCloud reads localMember.ModificationTime, which UpdateLocal has just set to the
        // API time, so this call has to come second.
        UpdateCloud(localMember, apiMember, cloudMember);
    }

    private static bool IsInterruptedR2LCreate(LocalMember localMember)
    {
        // A null Luid is taken to mean an earlier remote-to-local create stopped before the Luid
        // was assigned; R2LModifyInterruptedR2LCreate fills it in from the cache file.
        return localMember.Luid == null;
    }

    private void SetMTimeOfLocalFile(string fileFullPath, DateTime apiMemberModificationTime)
    {
        // SpecifyKind relabels the time as UTC without shifting it, and ToLocalTime then converts
        // it: an API time of 12:00 with Unspecified kind becomes 12:00 UTC, which is 14:00 in a
        // UTC+2 zone.
        var utcApiMemberModificationTime =
            DateTime.SpecifyKind(apiMemberModificationTime, DateTimeKind.Utc);

        _file.SetLastWriteTime(fileFullPath, utcApiMemberModificationTime.ToLocalTime());
    }

    private void UpdateLocal(
        ApiMember apiMember,
        LocalMember localMember)
    {
        localMember.Chash = apiMember.Chash;
        localMember.ModificationTime = apiMember.ModificationTime;
        localMember.Mhash = _hashSyncService.GetMhash(localMember);

        _syncDataStore.Update(localMember);
    }

    private void UpdateCloud(
        LocalMember localMember,
        ApiMember apiMember,
        CloudMember cloudMember)
    {
        cloudMember.ModificationTime = localMember.ModificationTime;
        cloudMember.Size = apiMember.Size;
        cloudMember.Chash = apiMember.Chash;
        cloudMember.Mhash = _hashSyncService.GetMhash(cloudMember);
        // Clearing the pending state means the next HandleFile pass compares sizes and Chash
        // instead of resuming a download or upload.
        cloudMember.PendingTransferState = default;

        _syncDataStore.Update(cloudMember);
    }

    private async Task R2LModifyInterruptedR2LCreate(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember, CancellationToken ct)
    {
        var cacheFileFullPath = _fileService.GetCachedFileFullPath(localMember);
        // The cache file must exist before its Luid can be read on the next step.
        _fileService.EnsureExistingCacheFile(cacheFileFullPath);

        localMember.Luid = _fileService.GetLuid(cacheFileFullPath);

        // The Luid is assigned before this call because the factory receives the local record.
        var modifyStrategy = _syncStrategyFactory.GetR2LModifyR2LInterruptedCreateFileStrategy(localMember);
        await modifyStrategy.PatchR2L(apiMember, localMember, cloudMember, cacheFileFullPath, ct);

        localMember.Size = modifyStrategy.GetNewLocalSize(apiMember);

        // This path sets no separate last-write time; the API modification time is passed along
        // with the move from cache file to local path.
        _fileService.HandleFileDownloadCompleted(cacheFileFullPath, apiMember.LocalPath, apiMember.ModificationTime);
    }

    private async Task R2LModify(ApiMember apiMember, LocalMember localMember, CancellationToken ct)
    {
        var modifyStrategy = _syncStrategyFactory.GetR2LModifyFileStrategy(localMember);
        await modifyStrategy.R2LModify(apiMember, localMember, ct);

        localMember.Size = modifyStrategy.GetNewLocalSize(apiMember);
        // This runs after the in-place modify, because writing the file would otherwise replace
        // the time set here.
        SetMTimeOfLocalFile(apiMember.LocalPath, apiMember.ModificationTime);
    }
}
