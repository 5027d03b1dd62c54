/*
 * Rebuilds the members-to-sync index from persisted state. It clears the handler, loads the
 * store's local members to sync, resolves each one's local path and adds it with its stored crypt
 * flag, then records a memory snapshot. Clearing first means no entries survive from an earlier
 * run.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Core.Logging;
using Sync.Persistence;
using Sync.Synchronization;

namespace Sync.Services
{
    public class MembersToSyncHandlerInitializer : IMembersToSyncHandlerInitializer
    {
        private readonly ILocalPathService _localPathService;
        private readonly IMembersToSyncHandler _membersToSyncHandler;
        private readonly ISyncDataStore _syncDataStore;
        private readonly IMemoryLogger _memoryLogger;

        public MembersToSyncHandlerInitializer(IMembersToSyncHandler membersToSyncHandler,
            ISyncDataStore syncDataStore, ILocalPathService localPathService, IMemoryLogger memoryLogger)
        {
            _membersToSyncHandler = membersToSyncHandler;
            _syncDataStore = syncDataStore;
            _localPathService = localPathService;
            _memoryLogger = memoryLogger;
        }

        public void InitializeMembersToSyncHandler()
        {
            _membersToSyncHandler.Clear();

            var localMembers = _syncDataStore.GetLocalMembersToSync();

            AddToMembersToSyncHandler(localMembers);

            _memoryLogger.TakeSnapshot(MemoryMeasurePoint.PresyncMembersToSync);
        }

        private void AddToMembersToSyncHandler(IEnumerable<IReadonlyLocalMember> localMembers)
        {
            foreach (var localMember in localMembers)
            {
                AddToMembersToSyncHandler(localMember);
            }
        }

        private void AddToMembersToSyncHandler(IReadonlyLocalMember localMember)
        {
            var path = _localPathService.GetLocalPath(localMember);

            // Passing the stored IsCrypt selects the three-argument AddMember, so no crypt
            // inference from the store or from earlier entries happens here.
            AddToMembersToSyncHandler(localMember.Luid, path, localMember.IsCrypt);
        }
        
        private void AddToMembersToSyncHandler(string luid, string path, bool isCrypt)
        {
            // Members without a Luid are skipped, since the index rejects a null key with an
            // ArgumentNullException.
            if (luid == null)
            {
                return;
            }

            _membersToSyncHandler.AddMember(luid, path, isCrypt);
        }
    }
}
