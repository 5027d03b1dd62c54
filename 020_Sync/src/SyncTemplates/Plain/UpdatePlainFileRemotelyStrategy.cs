/*
 * Uploads local changes of a plain file to the remote copy. PatchL2R opens the local file for
 * reading and passes the whole recorded range, from offset 0 to the stored Size, to the patch
 * service, with a block level chosen from that size. TruncateFile sends a remote truncate only
 * when the remote size differs from the requested one.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Common.Enumerations;
using Common.Logging;
using Core.API;
using Core.Services;
using Sync.Services;

namespace Sync.SyncTemplates.Plain;

public class UpdatePlainFileRemotelyStrategy : IUpdateFileRemotelyStrategy
{
    private readonly IApiService _apiService;
    private readonly IFile _file;
    private readonly IHashSyncService _hashSyncService;
    private readonly IL2RPatchService _l2RPatchService;
    private readonly ILocalPathService _localPathService;
    private readonly ILogger _logger;

    public UpdatePlainFileRemotelyStrategy(ILocalPathService localPathService, IHashSyncService hashSyncService,
        IFile file, IL2RPatchService l2RPatchService, IApiService apiService, ILogger logger)
    {
        _localPathService = localPathService;
        _hashSyncService = hashSyncService;
        _file = file;
        _l2RPatchService = l2RPatchService;
        _apiService = apiService;
        _logger = logger;
    }

    /// <summary>
    /// Plain files take their size straight from the stored member row.
    /// </summary>
    public long GetLocalMemberSize(LocalMember localMember)
    {
        return localMember.Size;
    }

    public async Task PatchL2R(ApiMember apiMember, LocalMember localMember, CancellationToken cancellationToken)
    {
        _logger.Info($"L2RModify plain file '{localMember.Name}', Luid: '{localMember.Luid}', Pid: '{localMember.Pid}'");

        // The file is opened with ReadWrite and Delete sharing, so other processes can keep
        // writing to it or deleting it while it is read.
        var localPath = _localPathService.GetLocalPath(localMember);
        // The block level depends only on the recorded size, not on the file's current length on
        // disk.
        var maxLevel = _hashSyncService.GetMaxBlockLevelForFileSize(localMember.Size);

        using IFileStream fs = _file.Open(
            localPath,
            FileMode.Open,
            FileAccess.Read,
            FileShare.ReadWrite | FileShare.Delete
        );

        // The region runs from 0 for localMember.Size bytes; for example Size 1048576 covers bytes
        // 0 to 1048575 and sends the stored ModificationTime with it.
        await _l2RPatchService.SyncRegionL2R(
            apiMember.Pid,
            fs,
            maxLevel,
            0,
            (ulong)localMember.Size,
            localMember.ModificationTime,
            cancellationToken
        );
    }

    public async Task TruncateFile(ApiMember apiMember, long newFileSize, System.DateTime mtime)
    {
        // Remote 800 and new 500 sends a truncate to 500 with mtime; remote 500 and new 500 sends
        // nothing.
        if (apiMember.Size != newFileSize)
        {
            await _apiService.ExecuteWithAccessTokenAsync(new TruncateFile(apiMember.Pid, newFileSize, mtime));
        }
    }
}
