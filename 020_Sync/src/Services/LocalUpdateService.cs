/*
 * Starts the traversal of the whole local member tree when the stored root has lost its Chash.
 * HandleChangedFolders maps the root to a LocalMember and gives it the pending subscription type.
 * It then passes the root to the recursive traversal with no safety folder. If applying the
 * subscription fails for the root, the root subscription is restored.
 */
using System.Threading;
using Common.DB.Models;
using Common.Logging;
using Sync.Exceptions;
using Sync.Persistence;
using System.IO;
using AutoMapper;

namespace Sync.Services
{
    public class LocalUpdateService : ILocalUpdateService
    {
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMoveRecursivelyThroughLocalMembers _moveRecursivelyThroughLocalMembers;
        private readonly ISubscriptionService _subscriptionService;
        private readonly ISyncDataStore _syncDataStore;

        public LocalUpdateService(ILogger logger, ISubscriptionService subscriptionService, 
            ISyncDataStore syncDataStore, IMapper mapper, IMoveRecursivelyThroughLocalMembers moveRecursivelyThroughLocalMembers)
        {
            _logger = logger;
            _subscriptionService = subscriptionService;
            _syncDataStore = syncDataStore;
            _mapper = mapper;
            _moveRecursivelyThroughLocalMembers = moveRecursivelyThroughLocalMembers;
        }

        public void HandleChangedFolders(CancellationToken ct)
        {
            IReadonlyLocalMember localRoot = _syncDataStore.GetLocalRoot();

            // A non-blank root Chash means no change is pending, so nothing is traversed.
            if (!string.IsNullOrWhiteSpace(localRoot.Chash))
            {
                return;
            }
            LocalMember localroot = _mapper.Map<LocalMember>(localRoot);

            Subscription rootSubscription = _subscriptionService.GetByLocalMemberId(localRoot.Id);
            if (rootSubscription != null)
            {
                // NewSubType is applied so the traversal works with the requested subscription
                // instead of the one in effect.
                localroot.SubscriptionType = rootSubscription.NewSubType;
            }

            // The trailing separator is removed because child paths are built by appending a
            // separator and a name.
            string syncFolderPath = _syncDataStore.SyncFolder.SyncFolderPath.TrimEnd(Path.DirectorySeparatorChar);
            try
            {
                // The root is passed as its own parent. Cancellation is not caught here and
                // reaches the caller.
                _moveRecursivelyThroughLocalMembers.ExecuteRecursively(localroot, localroot, syncFolderPath, null, false, ct);
            }
            catch (ApplyingSubscriptionException)
            {
                _logger.Warn("Failed to apply subscription for root folder");
                _subscriptionService.RestoreRootSubscription(localroot.Id);
            }
        }
    }
}
