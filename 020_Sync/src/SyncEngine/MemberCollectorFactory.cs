/*
 * Hands out a new OnEnterMemberCollector on each call, so no collected or excluded members carry
 * over between walks.
 */
using Common.DB.Models.BaseModels;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    public class MemberCollectorFactory<TMember> : IMemberCollectorFactory<TMember> where TMember : BaseMember
    {
        public IMemberCollector<TMember> NewOnEnterMemberCollector()
        {
            return new OnEnterMemberCollector<TMember>();
        }
    }
}
