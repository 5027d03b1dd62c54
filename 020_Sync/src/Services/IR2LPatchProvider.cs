/*
 * Asynchronously computes the list of patches to download for a stream, given a pid, a chash and
 * the api member size.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Threading;
using Common.Adapter;

namespace Sync.Services;

public interface IR2LPatchProvider
{
    Task<List<Patch>> GetPatchesToDownload(IFileStream fs, string pid, string chash, ulong apiMemberSize, CancellationToken ct);
}
