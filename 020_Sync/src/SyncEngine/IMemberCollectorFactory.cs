/*
 * Creates a fresh on-enter member collector for a given BaseMember-derived type.
 */
using Common.DB.Models.BaseModels;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface IMemberCollectorFactory<TMember> where TMember: BaseMember
{
    IMemberCollector<TMember> NewOnEnterMemberCollector();
}
