/*
 * Performs an R2L modify of a local file from an API member, and reports the new local size for
 * that API member.
 */
using System.Threading;
using System.Threading.Tasks;

using Common.DB.Models;
using Sync.Synchronization;

namespace Sync.SyncTemplates;

public interface IR2LModifyFileStrategy
{
    Task R2LModify(ApiMember apiMember, LocalMember localMember, CancellationToken ct);

    long GetNewLocalSize(ApiMember apiMember);
}
