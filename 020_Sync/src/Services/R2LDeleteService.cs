/*
 * Removes a member from local disk by calling, synchronously, the local delete strategy that the
 * factory picks for the LocalMember; exceptions reach the caller.
 */
using Common.DB.Models;
using Core.API;
using Sync.SyncTemplates;

namespace Sync.Services
{
    public class R2LDeleteService : IR2LDeleteService
    {
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public R2LDeleteService(ISyncStrategyFactory syncStrategyFactory)
        {
            _syncStrategyFactory = syncStrategyFactory;
        }

        public void Delete(LocalMember localMember, string localMemberPath)
        {
            _syncStrategyFactory
                .GetDeleteLocallyStrategy(localMember)
                .Delete(localMember, localMemberPath);
        }
    }
}
