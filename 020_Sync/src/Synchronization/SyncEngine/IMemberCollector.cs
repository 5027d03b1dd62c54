/*
 * Walker listener that also gathers members: Collect takes one member, GetCollectedMembers returns
 * the collection, and ExcludedMembers is settable. TMember must derive from BaseMember.
 */
using System.Collections.Generic;
using Common;
using Common.DB.Models.BaseModels;
using Common.Infrastructure;

namespace Sync.Synchronization.SyncEngine
{
    [NoIocRegistrationRequired]
    public interface IMemberCollector<TMember> : IWalkerListener<TMember> where TMember : BaseMember
    {
        void Collect(TMember member);
        ICollection<TMember> GetCollectedMembers();

        ICollection<TMember> ExcludedMembers { get; set; }
    }

}
