/*
 * Uploads only the regions of a local file whose block hashes differ from the remote copy, working
 * from coarse hash levels down to fine ones. The public SyncRegionL2R stores the stream, remote
 * id, size, mtime and token in fields, then starts the private recursion. At each level that
 * recursion gets a step count and size, fetches the remote and local hash arrays, and for every
 * mismatched step either records a patch (level 1 or below) or descends one level at that offset.
 * Each call uploads its own collected ranges after its step loop ends. Calls on one instance must
 * not overlap, since a second call overwrites the fields the first is still reading.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Common;
using Common.Adapter;
using Common.Logging;
using Core.Services;
using Core.Utils;
using Sync.Synchronization.SyncEngine;

namespace Sync.Services
{
    public class L2RPatchService : IL2RPatchService
    {
        private readonly IChashService _chashService;
        private readonly IHashSyncService _hashSyncService;
        private readonly ISyncEventManager _syncEventManager;
        private readonly ISyncUploadService _syncUploadService;
        private CancellationToken _cancellationToken;
        private IFileStream _fileStream;
        private ulong _size;
        private DateTime _mtime;
        private string _remoteId;

        /// <summary>
        /// Number of hash blocks compared at one level, and how many bytes each block covers.
        /// </summary>
        private struct NumStepAndSize
        {
            public int NumSteps { get; set; }
            public ulong StepSize { get; set; }
        }

        public L2RPatchService(IChashService chashService,
            ISyncUploadService syncUploadService,
            IHashSyncService hashSyncService, ISyncEventManager syncEventManager)
        {
            _chashService = chashService;
            _syncUploadService = syncUploadService;
            _hashSyncService = hashSyncService;
            _syncEventManager = syncEventManager;
        }

        /// <summary>
        /// size is the full file length, used to count steps and to clip the last block; offset is
        /// where comparison starts.
        /// </summary>
        public async Task SyncRegionL2R(string rid, IFileStream fileStream, int level, ulong offset, ulong size, DateTime mtime,
            CancellationToken cancellationToken)
        {
            _fileStream = fileStream;
            _remoteId = rid;
            _mtime = mtime;
            _size = size;
            _cancellationToken = cancellationToken;

            await SyncRegionL2R(level, offset);
        }

        private async Task SyncRegionL2R(int level, ulong offset)
        {
            // Step layout must come first because both hash requests are sized by it.
            var numStepsAndSize = GetNumStepsAndStepSize(level, offset);
            var remoteHashv = await GetRemoteHashv(level, offset, numStepsAndSize);

            var localHashv = _chashService.GetLocalChashes(_fileStream, level, numStepsAndSize.NumSteps,
                numStepsAndSize.StepSize, offset, _cancellationToken);

            var patchesToUpload = new List<Patch>();

            // offset advances on every step, matched or not, so step i always covers offset + i *
            // StepSize.
            for (var step = 0; step < numStepsAndSize.NumSteps; step++)
            {
                if (localHashv[step] != remoteHashv[step])
                {
                    // Descends or records a patch for just this step's range; patches found deeper
                    // are uploaded by the deeper call, not by this loop.
                    await MakeStep(level, offset, numStepsAndSize, patchesToUpload);
                }

                offset += numStepsAndSize.StepSize;
            }

            // Uploads happen only after all comparisons at this level, so hashing reads the stream
            // before any seeks made for uploading.
            foreach (var patch in patchesToUpload)
            {
                await CopyFileBlockL2R(patch.Offset, patch.Subsize);
            }
        }

        private async Task MakeStep(int level, ulong offset, NumStepAndSize numStepsAndSize, List<Patch> patchesToUpload)
        {
            // Clips the final block to the file end, e.g. size 2500, offset 2000, step 1000 gives
            // a subSize of 500.
            var subSize = numStepsAndSize.StepSize;
            if (subSize > _size - offset)
            {
                subSize = _size - offset;
            }

            // Level 1 or below is the finest level compared; the range is queued and its byte
            // count is reported for progress.
            if (level <= 1)
            {
                patchesToUpload.Add(new Patch { Offset = offset, Subsize = subSize });
                _syncEventManager.RaiseTotalUpSyncBytesChanged(subSize);
            }
            else
            {
                await SyncRegionL2R(level - 1, offset);
            }
        }

        private async Task<string[]> GetRemoteHashv(int level, ulong offset, NumStepAndSize numStepsAndSize)
        {
            var remoteHashv = new string[numStepsAndSize.NumSteps];

            // At level -1 the remote side is taken to be the empty hash, with no remote request;
            // the array then has one slot, as NumSteps is 1 for negative levels.
            if (level == -1)
            {
                remoteHashv[0] = _hashSyncService.GetEmptyHashString();
            }
            else
            {
                remoteHashv = await _chashService.GetRemoteChashes(_remoteId, level, numStepsAndSize.NumSteps,
                    numStepsAndSize.StepSize, offset);
            }

            return remoteHashv;
        }

        /// <summary>
        /// Negative levels use one block of the level-0 size; levels 0 to 6 index the step table;
        /// higher levels treat the whole file as a single block.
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
                numStepAndSize.StepSize = Constants.ChashStepSizeTable[level];
                // Ceiling division of the remaining bytes, e.g. size 2500, offset 0, step 1000
                // gives (2500 + 999) / 1000 = 3 steps.
                numStepAndSize.NumSteps =
                    (int)((_size - offset + numStepAndSize.StepSize - 1) /
                          numStepAndSize.StepSize);
                // At most 256 hashes are compared per request.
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

        /// <summary>
        /// Reads the range from the local stream and uploads it to the same offset, stamped with
        /// the stored mtime in Unix time.
        /// </summary>
        private async Task CopyFileBlockL2R(ulong offset, ulong subSize)
        {
            var block = new byte[subSize];
            _fileStream.Seek((long)offset, System.IO.SeekOrigin.Begin);
            _fileStream.Read(block, 0, (int)subSize);
            await _syncUploadService.UploadRange(_cancellationToken, _remoteId, (long)offset, block,
                DateTimeConverter.ToUnixTimestamp(_mtime));
        }

        private struct Patch
        {
            public ulong Offset { get; set; }
            public ulong Subsize { get; set; }
        }
    }
}
