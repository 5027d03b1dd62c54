/*
 * Detects and handles the case where the server rebuilt its Pids, which shows up as the API root
 * Pid no longer matching the stored local root Pid. The preparation methods clear the crypt ini
 * inspector and ask the data store to delete cloud members except the root, passing on the
 * multifolder root Pids. CorrectPidIfNeeded then runs per work item during a sync pass. When a
 * local member with the same parent and name carries a different Pid and has no cloud record, it
 * hands the item to the pid-rebuild strategy for that API member.
 */
using System.Threading.Tasks;
using AutoMapper;
using Common.DB.Models;
using Common.Logging;
using Sync.Crypt;
using Sync.MultifolderInterfaces;
using Sync.Persistence;
using Sync.Synchronization;
using Sync.SyncTemplates;

namespace Sync.Services
{
    public class PidRebuildService : IPidRebuildService
    {
        private readonly ICryptIniFileInspector _cryptIniFileInspector;
        private readonly ILogger _logger;
        private readonly IMapper _mapper;
        private readonly IMultifolderFeatureSyncContext _multifolderFeatureSyncContext;
        private readonly ISyncDataStore _syncDataStore;
        private readonly ISyncStrategyFactory _syncStrategyFactory;

        public PidRebuildService(ILogger logger, IMapper mapper, ISyncStrategyFactory syncStrategyFactory,
            ISyncDataStore syncDataStore, IMultifolderFeatureSyncContext multifolderFeatureSyncContext,
            ICryptIniFileInspector cryptIniFileInspector)
        {
            _mapper = mapper;
            _syncStrategyFactory = syncStrategyFactory;
            _syncDataStore = syncDataStore;
            _multifolderFeatureSyncContext = multifolderFeatureSyncContext;
            _cryptIniFileInspector = cryptIniFileInspector;
            _logger = logger;
        }

        public bool PidsWereRebuiltSinceLastSync(string apiRootPid)
        {
            var localRoot = _syncDataStore.GetLocalRoot();
            // Any difference, including a change in letter case, counts as a rebuild.
            return apiRootPid != localRoot.Pid;
        }

        public void PrepareDataForPidRebuild(string apiRootPid)
        {
            _cryptIniFileInspector.ClearAll();
            _logger.Warn("Preparing db for pid rebuild. Delete all cloud members except root");
            var multiFolderPids = _multifolderFeatureSyncContext.MultiFolderRootPids();
            // False and an empty parent Pid select the whole-tree preparation; the multifolder
            // variant passes true and the given parent Pid instead.
            _syncDataStore.PrepareForPidRebuild(apiRootPid, false, string.Empty, multiFolderPids);
            _logger.Info("Ready for pid rebuild. All cloud members except root are removed");
        }

        public void PrepareDataForMultifolderPidRebuild(string apiRootPid, string parentPid)
        {
            _cryptIniFileInspector.ClearAll();
            _logger.Warn("Preparing db for pid rebuild. Delete all cloud members except root");
            var multiFolderPids = _multifolderFeatureSyncContext.MultiFolderRootPids();
            _syncDataStore.PrepareForPidRebuild(apiRootPid, true, parentPid, multiFolderPids);
            _logger.Info("Ready for pid rebuild. All cloud members except root are removed");
        }

        public async Task CorrectPidIfNeeded(SyncPassWorkItem item)
        {
            // Items that already have a local or cloud member are left alone, as are items with no
            // parent local member id.
            if (IsInvalidItem(item))
            {
                return;
            }

            // Value is safe here, because IsInvalidItem rejected every item without a parent local
            // member id.
            var localMembers =
                _syncDataStore.GetCollectionByParentIdAndName(item.ParentLocalMemberId.Value,
                    item.ApiMember.LocalName);
            foreach (var localMember in localMembers)
            {
                // The first match with no Pid, or with the API member's own Pid, ends the whole
                // method; later matches are not looked at.
                if (string.IsNullOrEmpty(localMember?.Pid) || localMember?.Pid == item.ApiMember.Pid)
                {
                    return;
                }

                if (IsCloudMemberNotNull(localMember))
                {
                    return;
                }

                // The work item is filled with the mapped local member and the API member mapped
                // to a cloud member before the strategy runs, and each remaining match overwrites
                // these fields in turn.
                item.LocalMember = _mapper.Map<LocalMember>(localMember);
                item.CloudMember = _mapper.Map<ApiMember, CloudMember>(item.ApiMember);
                await _syncStrategyFactory.GetHandlePidRebuildStrategy(item.ApiMember).HandlePidRebuild(item);
            }
        }

        private static bool IsInvalidItem(SyncPassWorkItem item)
        {
            // Returns false, which means valid, only when both members are null and a parent id is
            // present; every other combination counts as invalid.
            if (item.LocalMember == null && item.CloudMember == null)
            {
                return !item.ParentLocalMemberId.HasValue;
            }

            return true;
        }

        private bool IsCloudMemberNotNull(IReadonlyLocalMember localMember)
        {
            return _syncDataStore.FindCloudByPid(localMember.Pid) != null;
        }
    }
}
