/*
 * Pairs a command executed on an IUnitOfWork with a covariant query executed on a read-only member
 * graph.
 */
using Common.Infrastructure;

namespace Sync.Persistence;

[NoIocRegistrationRequired]
public interface ISyncDataCommand
{
    void Execute(IUnitOfWork unitOfWork);
}

[NoIocRegistrationRequired]
public interface ISyncDataQuery<out TResult>
{
    TResult Execute(IReadonlyMemberGraph readonlyMemberGraph);
}
