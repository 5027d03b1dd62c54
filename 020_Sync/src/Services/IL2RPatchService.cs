/*
 * Asynchronously syncs one region of a file stream, given a rid, a level, a UInt64 offset and
 * size, and an mtime; it can be cancelled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;

namespace Sync.Services
{
    public interface IL2RPatchService
    {
        Task SyncRegionL2R(string rid, IFileStream fileStream, int level, UInt64 offset, UInt64 size,
            DateTime mtime, CancellationToken cancellationToken);
    }
}
