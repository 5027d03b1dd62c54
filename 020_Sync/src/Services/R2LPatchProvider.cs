/*
 * Works out which byte ranges of a local file differ from the remote version, without transferring
 * any file data. The public GetPatchesToDownload stores its inputs in fields and starts at the
 * highest block level for the remote size, from offset 0. Each level gets a step layout, fetches
 * remote and local hash arrays, and walks the blocks. Matching blocks are skipped, mismatches
 * either descend one level or, at level 1 or below, are recorded with the remote chash. All levels
 * append to one shared list, which is returned in discovery order. Cancellation is checked before
 * each block at every level.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Adapter;
using Core.Services;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;

namespace Sync.Services
{
    public class R2LPatchProvider : IR2LPatchProvider
    {
        private readonly IChashService _chashService;
        private readonly string _emptyChash;
        private readonly IHashSyncService _hashSyncService;
        private readonly ISyncEventManager _syncEventManager;
        private ulong _apiMemberSize;
        private CancellationToken _cancellationToken;
        private IFileStream _fileStream;
        private bool _isEmptyHash;
        private string _pid;

        public R2LPatchProvider(IChashService chashService,
            IHashSyncService hashSyncService, ISyncEventManager syncEventManager)
        {
            _chashService = chashService;
            _hashSyncService = hashSyncService;
            _syncEventManager = syncEventManager;
            _emptyChash = _hashSyncService.GetEmptyHashString();
        }

        public async Task<List<Patch>> GetPatchesToDownload(IFileStream fs, string pid, string chash,
            ulong apiMemberSize, CancellationToken ct)
        {
            _cancellationToken = ct;
            _pid = pid;
            _fileStream = fs;
            // True when the whole remote file's chash is the empty hash; only then is level -1
            // answered without a remote request.
            _isEmptyHash = chash == _hashSyncService.GetEmptyHashString();
            _apiMemberSize = apiMemberSize;

            var patchesToDownload = new List<Patch>();

            var maxLevel = _hashSyncService.GetMaxBlockLevelForFileSize((long)apiMemberSize);

            await GetPatchesToDownload(maxLevel, 0, patchesToDownload);
            return patchesToDownload;
        }

        /// <summary>
        /// Fetches both hash arrays with the same layout so index i refers to the same range on
        /// each side.
        /// </summary>
        private async Task GetPatchesToDownload(int level, ulong offset, List<Patch> patchesToDownload)
        {
            var numStepAndSize = GetNumStepsAndStepSize(level, offset);
            var numSteps = numStepAndSize.NumSteps;
            var stepSize = numStepAndSize.StepSize;

            var remoteChashes = await GetRemoteChashes(level, offset, numSteps, stepSize);
            var localChashes = GetLocalChashes(level, offset, numSteps, stepSize);

            await HandleBlocks(level, offset, numSteps, localChashes, remoteChashes, stepSize,
                patchesToDownload);
        }

        private string[] GetLocalChashes(int level, ulong offset, int numSteps, ulong stepSize)
        {
            return _chashService.GetLocalChashes(_fileStream, level, numSteps, stepSize, offset, _cancellationToken);
        }

        private async Task<string[]> GetRemoteChashes(int level, ulong offset, int numSteps, ulong stepSize)
        {
            // For a remote file with the empty chash, level -1 needs no request; in every other
            // case the remote hashes are queried even at level -1.
            if (level == -1 && _isEmptyHash)
            {
                return new[] { _emptyChash };
            }

            return await _chashService.GetRemoteChashes(_pid, level, numSteps, stepSize, offset);
        }

        /// <summary>
        /// Same layout as the upload side but sized by the remote length, e.g. apiMemberSize 2500,
        /// offset 2000, step 1000 gives one step; capped at 256, one whole-file block above level
        /// 6.
        /// </summary>
        private NumStepAndSize GetNumStepsAndStepSize(int level, ulong offset)
        {
            NumStepAndSize numStepAndSize = default;
            numStepAndSize.StepSize = 0;
            numStepAndSize.NumSteps = 0;

            if (level < 0)
            {
                numStepAndSize.StepSize = (ulong)_hashSyncService.Level0BlockSizeInBytes;
                numStepAndSize.NumSteps = 1;
            }
            else if (level < 7)
            {
                ulong stepSize = Constants.ChashStepSizeTable[level];
                numStepAndSize.StepSize = stepSize;
                numStepAndSize.NumSteps =
                    (int)((_apiMemberSize - offset + stepSize - 1) /
                          stepSize);
                if (numStepAndSize.NumSteps > 256)
                {
                    numStepAndSize.NumSteps = 256;
                }
            }
            else
            {
                numStepAndSize.StepSize = ulong.MaxValue;
                numStepAndSize.NumSteps = 1;
            }

            return numStepAndSize;
        }

        private async Task HandleBlocks(int level, ulong offset, int numSteps, string[] localChashes, string[] remoteChashes,
            ulong stepSize, List<Patch> patchesToDownload)
        {
            for (var step = 0; step < numSteps; ++step)
            {
                // Checked before each block, so cancellation also stops deeper recursive passes
                // between blocks.
                _cancellationToken.ThrowIfCancellationRequested();

                await HandleOneBlock(level, offset, localChashes, step, remoteChashes, stepSize, patchesToDownload);
                // Advanced for every block, matched or not, to keep offsets aligned with array
                // indexes.
                offset += stepSize;
            }
        }

        private async Task HandleOneBlock(int level, ulong offset, string[] localChashes, int step,
            string[] remoteChashes, ulong stepSize, List<Patch> patchesToDownload)
        {
            // Equal hashes mean this range is already current locally.
            if (localChashes[step] == remoteChashes[step])
            {
                return;
            }

            var subSize = GetSubSize(offset, stepSize);

            // Level 1 or below is the finest level compared; coarser mismatches are refined before
            // anything is recorded.
            if (LessOrEq1MbBlock(level))
            {
                // The remote chash travels with the patch so the applier can zero-fill empty
                // blocks instead of downloading them.
                patchesToDownload.Add(new Patch { Offset = offset, Subsize = subSize, RemoteChash = remoteChashes[step] });
                _syncEventManager.RaiseTotalDownSyncBytesChanged(subSize);
            }
            else
            {
                await GetPatchesToDownload(level - 1, offset, patchesToDownload);
            }
        }

        private bool LessOrEq1MbBlock(int level)
        {
            return level <= 1;
        }

        /// <summary>
        /// Clips the final block to the remote size, e.g. apiMemberSize 2500, offset 2000, stepSize
        /// 1000 gives 500.
        /// </summary>
        private ulong GetSubSize(ulong offset, ulong stepSize)
        {
            var subSize = stepSize;
            if (subSize > _apiMemberSize - offset)
            {
                subSize = _apiMemberSize - offset;
            }

            return subSize;
        }
    }
}
