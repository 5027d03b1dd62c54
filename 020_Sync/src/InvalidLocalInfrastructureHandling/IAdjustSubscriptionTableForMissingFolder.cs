/*
 * Declares a single Adjust operation on a LocalMember, shaped like the local member table
 * adjustment.
 */
using Common.DB.Models;

namespace Sync.InvalidLocalInfrastructureHandling;

public interface IAdjustSubscriptionTableForMissingFolder
{
    void Adjust(LocalMember localMember);
}
