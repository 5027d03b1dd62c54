/*
 * Applies remote changes to a local file stream, using the patch list from the provider. Each
 * patch whose remote chash is the empty hash is zero-filled, but only if it starts inside the old
 * local size. Every other patch is downloaded and written at the same offset, after which the
 * local member record gets the remote mtime. Per-call values live in fields set by SyncRegionR2L,
 * so calls on one instance must not overlap.
 */
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Adapter;
using Core.Services;
using Sync.Persistence;

namespace Sync.Services
{
    public class R2LPatchService : IR2LPatchService
    {
        private readonly string _emptyChash;
        private readonly IR2LPatchProvider _r2LPatchProvider;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncDownloadService _syncDownloadService;
        private CancellationToken _cancellationToken;
        private IFileStream _fileStream;
        private long _localMemberId;
        private ulong _localMemberOldSize;
        private System.DateTime _mtime;
        private string _pid;

        public R2LPatchService(ISyncDownloadService syncDownloadService, IHashSyncService hashSyncService,
            ISyncDataStore syncDataStore, IR2LPatchProvider r2LPatchProvider)
        {
            _syncDownloadService = syncDownloadService;
            _syncDataStore = syncDataStore;
            _r2LPatchProvider = r2LPatchProvider;
            _emptyChash = hashSyncService.GetEmptyHashString();
        }
        
        public async Task SyncRegionR2L(IFileStream fs, string pid, long lid, ulong localMemberOldSize, ulong apiMemberSize, string chash,
            System.DateTime mtime, CancellationToken ct)
        {
            _cancellationToken = ct;
            _pid = pid;
            _fileStream = fs;
            _localMemberId = lid;
            _mtime = mtime;
            _localMemberOldSize = localMemberOldSize;

            // Finding patches happens fully before any write, so hashing reads the stream
            // unchanged.
            var patches = await _r2LPatchProvider.GetPatchesToDownload(fs, pid, chash, apiMemberSize, ct);

            // Patches are applied in provider order, each one whether or not an earlier one was
            // handled by writing zeros.
            foreach (var patch in patches)
            {
                _cancellationToken.ThrowIfCancellationRequested();
                await CopyBlockFromRemote(patch.Offset, patch.RemoteChash, patch.Subsize);
            }
        }

        /// <summary>
        /// Returns true only when zeros were written.
        /// </summary>
        private async Task<bool> CopyBlockFromRemote(ulong offset, string remoteChash, ulong subSize)
        {
            if (IsEmptyChash(remoteChash))
            {
                // Empty blocks at or beyond the old end are skipped, e.g. old size 1000: offset
                // 1000 is skipped, while offset 500 is zero-filled for the whole subSize.
                if (_localMemberOldSize <= offset)
                {
                    return false;
                }

                WriteZeros(subSize, offset);
                return true;
            }

            // Source and destination offsets are the same because patches map ranges one to one.
            await CopyBlockFromRemote(offset, offset, subSize);
            return false;
        }

        private bool IsEmptyChash(string chash)
        {
            return chash == _emptyChash;
        }

        private void WriteZeros(ulong size, ulong offset)
        {
            // A new byte array is zero-initialized, so it serves directly as the fill.
            WriteToStream(offset, new byte[size]);
        }

        private void WriteToStream(ulong offset, byte[] block)
        {
            _fileStream.Seek((long)offset, System.IO.SeekOrigin.Begin);
            _fileStream.Write(block, 0, block.Length);
        }

        private async Task CopyBlockFromRemote(ulong srcOffset, ulong dstOffset, ulong size)
        {
            var block =
                await _syncDownloadService.DownloadRange(_cancellationToken, _pid, (long)srcOffset, (long)size);

            WriteToStream(dstOffset, block);

            // Only downloaded blocks update the stored mtime; zero-filled blocks leave the record
            // unchanged.
            var localMemberById = _syncDataStore.FindLocalById(_localMemberId);
            localMemberById.ModificationTime = _mtime;
            _syncDataStore.Update(localMemberById);
        }
    }
}
