/*
 * Deletes a remote member by awaiting the delete strategy that the factory chooses for the
 * ApiMember; failures propagate to the caller.
 */
using System;
using Common.DB.Models;
using Core.API;
using Sync.SyncTemplates;

namespace Sync.Services
{
    public class L2RDeleteService : IL2RDeleteService
    {
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public L2RDeleteService(ISyncStrategyFactory syncStrategyFactory)
        {
            _syncStrategyFactory = syncStrategyFactory;
        }

        public async System.Threading.Tasks.Task Delete(ApiMember apiMember)
        {
            await _syncStrategyFactory
                .GetDeleteRemotelyStrategy(apiMember)
                .Delete(apiMember);
        }
    }
}
