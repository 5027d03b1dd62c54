using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;

namespace Sync.Services
{
    public interface IChashService
    {
        /// <summary>
        /// Reads numSteps regions of stepSize bytes each, starting at offset. For example, 3 steps
        /// of 1 MB starting at offset 0 cover bytes 0 to 3 MB.
        /// </summary>
        string[] GetLocalChashes(IFileStream fs, int level, int numSteps, ulong stepSize, ulong offset, CancellationToken ct);

        Task<string[]> GetRemoteChashes(
            string pid, int level, int numSteps, ulong stepSize, ulong offset);

        /// <summary>
        /// Obtains a local or remote chash for a pid. The chash contains the level 1 chashes
        /// that are all exactly 1MB in size except for the last one. This function should
        /// only be used for multimegabyte files.
        /// </summary>
        Task<string[]> GetAllLevel1Chashes(string pid);
    }
}
