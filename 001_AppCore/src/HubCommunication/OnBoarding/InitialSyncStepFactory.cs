/*
 * Creates the onboarding context and every step of the initial-sync pipeline, handing each step
 * only the services it needs. Steps receive the context, and the context carries this factory back
 * to them. That lets a step pick and run its successor through context.Factory without holding
 * references to other steps. Each Create call returns a new step instance. The injected services
 * are kept in fields and shared by all steps built here.
 */
using App.Core.HubCommunication.OnBoarding.InitialSyncSteps;
using App.Core.HubCommunication.Synchronization;
using App.Core.HubCommunication.Synchronization.FileTree;
using App.Core.HubCommunication.Synchronization.FileTree.SyncSpaceCalculation;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.IPC;
using App.Core.SelectiveSync;
using App.Core.Services;
using Common.Adapter;
using Common.Logging;
using Common.UserManagement;
using Core.Crypt;
using Core.MultifolderInterfaces;

namespace App.Core.HubCommunication.OnBoarding
{
    public class InitialSyncStepFactory(
        IAppToSyncCommunicator appToSyncCommunicator,
        IDirectory directory,
        IInitialSyncHandler initialSyncHandler,
        ITreeViewNodeMapper mapper,
        IMoveSyncFolderService moveSyncFolderService,
        ISyncSpaceCalculationStrategyProvider syncSpaceCalculationStrategyProvider,
        ISelectiveSyncStatusHelper selectiveSyncStatusHelper,
        ISession session,
        ISyncFolderService syncFolderService,
        ITreeBuilder treeBuilder,
        ITreeViewCache treeViewCache,
        IUserFromDatabaseService userFromDatabaseService,
        IUserCache userCache,
        IPathAdjuster pathAdjuster,
        IPathValidationRuleFactory validationRuleFactory,
        IMultifolderFeatureContext multifolderFeatureContext,
        ILogger logger,
        IDirectoryInfoFactory directoryInfoFactory,
        ILocalContainerIni localContainerIni) : IInitialSyncStepFactory
    {
        private readonly IAppToSyncCommunicator _appToSyncCommunicator = appToSyncCommunicator;
        private readonly IDirectory _directory = directory;
        private readonly IInitialSyncHandler _initialSyncHandler = initialSyncHandler;
        private readonly ITreeViewNodeMapper _mapper = mapper;
        private readonly IMoveSyncFolderService _moveSyncFolderService = moveSyncFolderService;
        private readonly ISyncSpaceCalculationStrategyProvider _syncSpaceCalculationStrategyProvider = syncSpaceCalculationStrategyProvider;
        private readonly ISelectiveSyncStatusHelper _selectiveSyncStatusHelper = selectiveSyncStatusHelper;
        private readonly ISession _session = session;
        private readonly ISyncFolderService _syncFolderService = syncFolderService;
        private readonly ITreeBuilder _treeBuilder = treeBuilder;
        private readonly ITreeViewCache _treeViewCache = treeViewCache;
        private readonly IUserFromDatabaseService _userFromDatabaseService = userFromDatabaseService;
        private readonly IUserCache _userCache = userCache;
        private readonly IPathAdjuster _pathAdjuster = pathAdjuster;
        private readonly IPathValidationRuleFactory _validationRuleFactory = validationRuleFactory;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext = multifolderFeatureContext;
        private readonly IDirectoryInfoFactory _directoryInfoFactory = directoryInfoFactory;
        private readonly ILocalContainerIni _localContainerIni = localContainerIni;
        private readonly ILogger _logger = logger;

        /// <summary>
        /// Reads the request data from the channel and the user currently in the cache. Build the
        /// context first, because every step reads its paths and flags from it.
        /// </summary>
        public InitialSyncContext BuildContext(HubActionChannel channel)
        {
            return new InitialSyncContext(channel, _userCache.GetCurrentUser(), this);
        }

        /// <summary>
        /// Entry step that SetUpInitialSyncAction runs first. It only needs the tree view cache.
        /// </summary>
        public IInitialSyncStep CreateSaveTreeViewCacheStep()
        {
            return new SaveTreeViewCacheStep(_treeViewCache);
        }

        /// <summary>
        /// Holds no dependencies. It branches on the context's old path and resync flag to choose
        /// between validation and resync.
        /// </summary>
        public IInitialSyncStep CreateCheckForReSyncStep()
        {
            return new CheckForReSyncStep();
        }

        public IInitialSyncStep CreateReSyncStep()
        {
            return new ReSyncStep();
        }

        /// <summary>
        /// Validation for a fresh or non-move setup. It computes the disk space needed for the
        /// selection, checks the new path, and resets the tree cache on failure.
        /// </summary>
        public IInitialSyncStep CreateCommonValidateSyncFolderStep()
        {
            return new CommonValidateSyncFolderStep(_syncSpaceCalculationStrategyProvider, _syncFolderService, _treeViewCache);
        }

        /// <summary>
        /// Shared successor of both the common validation step and the move-content step.
        /// </summary>
        public IInitialSyncStep CreateSaveSyncFolderStep()
        {
            return new SaveSyncFolderStep(_appToSyncCommunicator, _userFromDatabaseService, _userCache);
        }

        public IInitialSyncStep CreateSetRootNodesIfNeededStep()
        {
            return new SetRootNodesIfNeededStep(_treeBuilder, _mapper);
        }

        /// <summary>
        /// Returns the selective-sync finalizer, which sets subscriptions, initializes multifolders
        /// if any exist, finishes the initial sync and drops the saved tree cache.
        /// </summary>
        public IInitialSyncStep CreateFinalizeInitialSyncStep()
        {
            return new FinalizeSelectiveSyncStep(_initialSyncHandler, _session, _treeViewCache, _selectiveSyncStatusHelper, _multifolderFeatureContext, _logger);
        }

        /// <summary>
        /// Chooses between move validation and plain validation, depending on whether the old sync
        /// folder still exists on disk.
        /// </summary>
        public IInitialSyncStep CreateChangedSyncFolderReSyncStep()
        {
            return new ChangedSyncFolderReSyncStep(_directory);
        }

        /// <summary>
        /// Validation used when existing content has to be moved. It gets the directory, path
        /// adjuster and path rule factory in addition to what the common validation step receives.
        /// </summary>
        public IInitialSyncStep CreateMoveValidateSyncFolderStep()
        {
            return new MoveValidateSyncFolderStep(_syncFolderService, _treeViewCache, _directory, _pathAdjuster, _validationRuleFactory);
        }

        /// <summary>
        /// Performs the actual move to the new path, then continues with the save step.
        /// </summary>
        public IInitialSyncStep CreateMoveSyncFolderContentStep()
        {
            return new MoveSyncFolderContentStep(_moveSyncFolderService);
        }

        public IInitialSyncStep CreateReSyncWithCryptKeyStep()
        {
            return new ReSyncWithCryptKeyStep(_directory);
        }

        /// <summary>
        /// Gets the local container ini along with the directory and multifolder context, which the
        /// step uses when handling multifolders during a resync.
        /// </summary>
        public IInitialSyncStep CreateRemoveMultifoldersContainingCryptOnResyncStep()
        {
            return new RemoveMultifoldersContainingCryptOnResync(_multifolderFeatureContext, _directory, _localContainerIni);
        }
    }
}
