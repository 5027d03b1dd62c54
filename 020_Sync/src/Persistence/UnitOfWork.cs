/*
 * Groups the repositories and member graph of one sync step with a transaction. Callers open it
 * with StartTransaction and end it with SaveChanges or Rollback.
 */
namespace Sync.Persistence;

public class UnitOfWork : IUnitOfWork
{
    private readonly ITransaction _transaction;

    public UnitOfWork(ITransaction transaction,
        ILocalMemberRepository localMemberRepository,
        ICloudMemberRepository cloudMemberRepository,
        IContainerRepository containerRepository,
        IMemberGraph memberGraph)
    {
        _transaction = transaction;
        LocalMemberRepository = localMemberRepository;
        CloudMemberRepository = cloudMemberRepository;
        ContainerRepository = containerRepository;
        MemberGraph = memberGraph;
    }

    public ILocalMemberRepository LocalMemberRepository { get; }
    public ICloudMemberRepository CloudMemberRepository { get; }
    public IContainerRepository ContainerRepository { get; }
    public IMemberGraph MemberGraph { get; }

    public void StartTransaction()
    {
        _transaction.Open();
    }

    public void SaveChanges()
    {
        // Any failure during commit triggers a rollback and then rethrows the original exception,
        // so callers still see it.
        try
        {
            _transaction.Commit();
        }
        catch
        {
            _transaction.Rollback();
            throw;
        }
    }

    public void Rollback()
    {
        _transaction.Rollback();
    }
}
