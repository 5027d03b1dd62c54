/*
 * Asynchronously syncs a region from remote into a stream, using the old local size, the api size,
 * a chash and an mtime.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;

namespace Sync.Services;

public interface IR2LPatchService
{
    Task SyncRegionR2L(IFileStream fs, string pid, long lid, ulong localMemberOldSize, ulong apiMemberSize, string chash, System.DateTime mtime, CancellationToken ct);
}
