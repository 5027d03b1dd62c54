/*
 * Patches R2L a file at a given path from an API member, using local and cloud member state, and
 * gives the new local size.
 */
using System.Threading;
using System.Threading.Tasks;

using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.SyncTemplates;

public interface IR2LModifyR2LInterruptedCreateFileStrategy
{
    long GetNewLocalSize(ApiMember apiMember);

    Task PatchR2L(ApiMember apiMember, LocalMember localMember, CloudMember cloudMember, string pathToFile, CancellationToken ct);
}
