/*
 * Returns an IPathExclusionRule for a path, a member and the current in-memory user.
 */
using Common.DB.Models.BaseModels;
using Common.UserManagement;
using Sync.Synchronization;

namespace Sync.Services;

public interface IPathExclusionRuleFactory
{
    IPathExclusionRule GetExclusionStrategy(string path, IReadonlyBaseMember member,
        InMemoryUser currentInMemoryUser);
}
