/*
 * Declares persisting subscription info within a unit of work and returning a long.
 */
using Core.Models;
using Sync.Persistence;

namespace Sync.Crypt;

public interface IPersistMemberStrategy
{
    long Persist(SubscriptionInfo subscriptionInfo, IUnitOfWork unitOfWork);
}
