/*
 * Resumes a remote-to-local file create that was interrupted, by patching the partly written file
 * at pathToFile. With the file held exclusively, it marks the cloud member as a pending download
 * and saves it, then sets the file length to the remote size. For a non-empty remote file, it
 * hands the stream, the recorded local size and the remote size, chash and mtime to the patch
 * service. A zero-size remote file is only truncated.
 */
using Common.Adapter;
using Common.DB.Models;
using Common.Logging;
using Core.Services;
using Sync.Persistence;
using Sync.Services;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Sync.SyncTemplates.Plain;

public class R2LModifyR2LInterruptedCreatePlainFileStrategy : IR2LModifyR2LInterruptedCreateFileStrategy
{
    private readonly IFile _file;
    private readonly IHashSyncService _hashSyncService;
    private readonly ILogger _logger;
    private readonly IR2LPatchService _r2LPatchService;
    private readonly ISyncDataStore _syncDataStore;

    public R2LModifyR2LInterruptedCreatePlainFileStrategy(IFile file, IHashSyncService hashSyncService, IR2LPatchService r2LPatchService, ISyncDataStore syncDataStore, ILogger logger)
    {
        _file = file;
        _hashSyncService = hashSyncService;
        _r2LPatchService = r2LPatchService;
        _syncDataStore = syncDataStore;
        _logger = logger;
    }

    public long GetNewLocalSize(ApiMember apiMember)
    {
        return apiMember.Size;
    }

    public async Task PatchR2L(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember, string pathToFile, CancellationToken ct)
    {
        _logger.Info($"R2LModify interrupted R2LCreate Plain File '{apiMember.Name}', Pid: '{apiMember.Pid}'");

        using (var fs = _file.Open(pathToFile, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
        {
            // The pending-download state is saved before resizing and patching, so it stays stored
            // if patching fails.
            SetDownloadPending(cloudMember);
            
            // The file is resized to the remote size first. Example: a remote size of 0 truncates
            // the file, and no patch call follows.
            fs.SetLength(apiMember.Size);
            
            if (apiMember.Size > 0)
            {
                await _r2LPatchService.SyncRegionR2L(fs, apiMember.Pid, localMember.Id, (ulong)localMember.Size, (ulong)apiMember.Size, apiMember.Chash!, apiMember.ModificationTime, ct);
            }
        }
    }

    private void SetDownloadPending(CloudMember cloudMember)
    {
        cloudMember.PendingTransferState = Common.Enumerations.PendingTransferState.Download;

        _syncDataStore.Update(cloudMember);
    }
}
