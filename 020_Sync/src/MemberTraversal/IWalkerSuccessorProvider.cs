/*
 * Declares returning the read-only collection of items that follow a given item, taking a
 * CancellationToken.
 */
using System.Collections.Generic;
using System.Threading;
using Common.Infrastructure;

namespace Sync.MemberTraversal;

[NoIocRegistrationRequired]
public interface IWalkerSuccessorProvider<T>
{
    IReadOnlyCollection<T> GetSuccessorsOf(T current, CancellationToken cancellationToken);
}
