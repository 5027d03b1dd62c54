/*
 * Creates an IState instance for a given SyncState value.
 */
using Core.Sync;
using Sync.Infrastructure;

namespace Sync.SyncEngine;

public interface IStateResolver
{
    IState Create(SyncState state);
}
