/*
 * Bundles the local member, cloud member and container repositories with the IMemberGraph it was
 * created from. StartTransaction, SaveChanges and Rollback are the transaction calls;
 * ISyncDataStoreUtilityFactory creates a unit of work for a given graph.
 */
using Common.Infrastructure;

namespace Sync.Persistence;

[NoIocRegistrationRequired]
public interface IUnitOfWork
{
    ILocalMemberRepository LocalMemberRepository { get; }
    ICloudMemberRepository CloudMemberRepository { get; }
    IContainerRepository ContainerRepository { get; }
    IMemberGraph MemberGraph { get; }
    void StartTransaction();
    void SaveChanges();
    void Rollback();
}
