/*
 * Runs sync pass 2 for one local member at a path; carries NoIocRegistrationRequired.
 */
using System.Threading;

using Common.DB.Models;
using Common.Infrastructure;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

[NoIocRegistrationRequired]
public interface ISyncPass2Runner
{
    Task SyncPass2(ISyncSession syncSession, CancellationToken ct, LocalMember localMember, string localMemberPath);
}
