/*
 * Takes data as chunks or level-1 hashes, then CalculateChash returns the accumulated result as a
 * string.
 */
using System.Security.Cryptography;
using Common;
using Common.Infrastructure;

namespace Sync.Synchronization
{
    [NoIocRegistrationRequired]
    public interface IAccumulatingChashCalculator
    {
        void AddChunk(byte[] chunk);
        void AddLevel1Hash(byte[] level1Hash);
        string CalculateChash();
    }
}
