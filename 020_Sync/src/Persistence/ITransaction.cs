/*
 * Three-call transaction contract: Open starts the transaction, and either Commit or Rollback ends
 * it.
 */
using Common.Infrastructure;

namespace Sync.Persistence
{
    [NoIocRegistrationRequired]
    public interface ITransaction
    {
        void Open();
        void Commit();
        void Rollback();
    }
}
