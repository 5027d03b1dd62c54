using System.Collections.Generic;
using Common.DB.Models;

namespace Sync.InvalidLocalInfrastructureHandling;

// Presync Handling for Local Missing Subscriptions
public interface IPresyncInvalidLocalInfrastructureHandling
{
    /// <summary>
    /// The missing members are found first; Execute then handles them.
    /// </summary>
    List<IReadonlyLocalMember> GetMissingButExpectedMember();
    void Execute();
}
