/*
 * Produces per-block content hash strings for a file at one hash level so local and remote content
 * can be compared step by step. GetLocalChashes computes each step's hash from an open stream
 * through the hash sync service. GetRemoteChashes fetches the same offsets from the API in a
 * single GetHash request. GetAllLevel1Chashes fetches every level-1 hash of a remote member
 * without a range.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;
using Core.API;
using Core.Services;

namespace Sync.Services
{
    public class ChashService : IChashService
    {
        private readonly IApiService _apiService;
        private readonly IHashSyncService _hashSyncService;

        public ChashService(IApiService apiService, IHashSyncService hashSyncService)
        {
            _apiService = apiService;
            _hashSyncService = hashSyncService;
        }

        public string[] GetLocalChashes(IFileStream fs, int level, int numSteps, ulong stepSize, ulong offset, CancellationToken ct)
        {
            var chashes = new string[numSteps];
            if (fs == null)
            {
                throw new ArgumentNullException(nameof(fs));
            }

            for (var i = 0; i < numSteps; i++)
            {
                // Cancellation is checked before each block, so a cancel stops between blocks and
                // the partly filled array is discarded.
                ct.ThrowIfCancellationRequested();
                // Offsets advance linearly. For example, offset 4096 with stepSize 1024 gives 6144
                // at i = 2.
                var stepOffset = offset + (ulong)(i * (long)stepSize);
                var chashBytes = _hashSyncService.GetLevelBlockChash(fs, level, (long)stepOffset, 0);
                chashes[i] = _hashSyncService.HashToString(chashBytes);
            }

            return chashes;
        }

        public async Task<string[]> GetRemoteChashes(string pid, int level, int numSteps, ulong stepSize, ulong offset)
        {
            var apiChashes = new string[numSteps];

            // to is the start of the last step, not the end of the span. Offset 0, 4 steps of 1024
            // gives 3072. With numSteps 0 it becomes offset minus stepSize, which can go negative
            // and is rejected below.
            var to = (long)offset + (numSteps - 1) * (long)stepSize;

            if (to < 0)
            {
                Common.Debugging.Debugging.BreakIfIsAttached();
                throw new ArgumentException(
                    $"Tried to use wrong range for file with pid {pid}. NumSteps {numSteps}, Offset: {offset}, ToRange is {to}");
            }

            var apiResponse =
                await _apiService
                    .ExecuteWithAccessTokenAsync(new GetHash(pid, level, (long)offset, to));

            var apiResult = apiResponse.Hashes[0];

            // The loop runs over the returned entries, so if the API returns fewer than numSteps,
            // the trailing slots stay null.
            for (var i = 0; i < apiResult.Length; i++)
            {
                apiChashes[i] = apiResult[i].Hash;
            }

            return apiChashes;
        }

        public async Task<string[]> GetAllLevel1Chashes(string pid)
        {
            var response = await _apiService.ExecuteWithAccessTokenAsync(new GetHash(pid, 1));

            return response.Hashes[0].Select(h => h.Hash).ToArray();
        }
    }
}
