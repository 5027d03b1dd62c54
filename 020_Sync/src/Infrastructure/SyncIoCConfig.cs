/*
 * Wires up the sync process's dependency-injection container with Autofac by adding every
 * component registration to a caller-supplied ContainerBuilder. AddRegistrations is the only
 * public entry point: it first pulls in the SQLite and crypt library registrations, then registers
 * sync components directly, and hands groups of them to private helpers. The helpers cover
 * background services, the keyed sync states, member traversal, presync folder checks, network
 * utilities, crypt handling and AutoMapper. Components get a new instance per resolution unless
 * marked SingleInstance, in which case one object is shared for the container's lifetime. The
 * AutoMapper mapper is the only object built here; everything else is constructed later, when the
 * built container resolves it.
 */
using Autofac;
using Common.DB.Models;
using Common.Lifecycle;
using Crypt.Infrastructure;
using SQLite.Infrastructure;
using Sync.Crypt;
using Sync.InvalidLocalInfrastructureHandling;
using Core.API;
using Core.IPC;
using Core.Logging;
using Core.Models;
using Core.OAuth;
using Sync.IPC;
using Sync.MemberTraversal;
using Sync.Services;
using Sync.Services.SyncWorkerService;
using Sync.SyncEngine;
using Sync.SyncLifetime;
using Sync.SyncTemplates;
using Sync.SyncTemplates.Crypt;
using Sync.SyncTemplates.Plain;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.WebSocket;
using Sync.Services.WebSocketService;
using Sync.Persistence;
using Core.Sync;

namespace Sync.Infrastructure
{
    /// <summary>
    /// Holds no state of its own. Each call to AddRegistrations adds a complete set of
    /// registrations, so calling it twice on the same builder registers every component twice:
    /// single resolutions then get the later one, and IEnumerable resolutions get both.
    /// </summary>
    public static class SyncIoCConfig
    {
        /// <summary>
        /// Must run before builder.Build(), because a built container does not see registrations
        /// added afterwards. Registration order only matters where two registrations share a
        /// service type. Autofac then resolves the one registered last, so anything registered here
        /// after the SQLite and crypt library calls overrides their registration for the same
        /// service.
        /// </summary>
        public static void AddRegistrations(ContainerBuilder builder)
        {
            {
                // The library registrations come first, so any service they share with the sync
                // registrations below resolves to the sync version.
                SQLiteIoCConfig.AddSQLiteRegistrations(builder);
                CryptIoCConfig.AddCryptRegistrations(builder);
                // Builds the AutoMapper mapper immediately rather than on first resolve, so a
                // mapping configuration error surfaces while the container is being set up.
                AddAutoMapperRegistrations(builder);

                // Registered as its own concrete type with the default lifetime, so each
                // Resolve<SyncProgram>() builds a new program object with fresh dependencies.
                builder.RegisterType<SyncProgram>()
                    .As<SyncProgram>();

                // Per-dependency lifetime, so each component that takes IAliveKeeper gets its own
                // instance.
                builder.RegisterType<AliveKeeper>()
                    .As<IAliveKeeper>();
                
                // SingleInstance gives every consumer the same mutex object. Without it, each
                // consumer would get a separate instance and any state it holds would not be
                // shared.
                builder.RegisterType<SyncProgramMutex>()
                    .As<ISyncProgramMutex>()
                    .SingleInstance();

                // As a singleton, the preparer's constructor dependencies are resolved once and
                // then kept for the container's life, including any that are themselves
                // per-dependency.
                builder.RegisterType<SyncDataPreparer>()
                    .As<ISyncDataPreparer>()
                    .SingleInstance();

                builder.RegisterType<SyncDataSnapshotBuilder>()
                    .As<ISyncDataSnapshotBuilder>();

                // Per-dependency, so each consumer receives a fresh changeset object and nothing
                // is shared through the container.
                builder.RegisterType<LocalChangeset>()
                    .As<ILocalChangeset>();

                builder.RegisterType<SyncErrorController>()
                    .As<ISyncErrorController>()
                    .SingleInstance();

                builder.RegisterType<FswChangesetService>()
                    .As<IChangesetService>();
                
                builder.RegisterType<ChangesetAnalyzer>()
                    .As<IChangesetAnalyzer>();

                // Only the CloudMember closed generic is registered here, so asking for
                // IMemberCollectorFactory of any other type finds no registration in this file.
                builder.RegisterType<MemberCollectorFactory<CloudMember>>()
                    .As<IMemberCollectorFactory<CloudMember>>();

                builder.RegisterType<L2RPathMapper>()
                    .As<IL2RPathMapper>();

                builder.RegisterType<R2LPathMapper>()
                    .As<IR2LPathMapper>();

                // One event manager is shared, so subscribers and publishers resolved anywhere in
                // the container meet on the same object.
                builder.RegisterType<SyncEventManager>()
                    .As<ISyncEventManager>()
                    .SingleInstance();

                builder.RegisterType<FastMemberStoreFactory>()
                    .As<IFastMemberStoreFactory>();

                builder.RegisterType<SyncPreparer>()
                    .As<ISyncPreparer>();
                
                builder.RegisterType<SyncRunner>()
                    .As<ISyncRunner>();

                // Both interfaces map to a single shared object. Values written through
                // IGlobalSyncRunInformation are therefore visible to components that only hold the
                // read-only view.
                builder.RegisterType<GlobalSyncRunInformation>()
                    .As<IGlobalSyncRunInformation>()
                    .As<IGlobalSyncRunInformationReadOnly>()
                    .SingleInstance();

                builder.RegisterType<SyncPass2>()
                    .As<ISyncPass2>();

                builder.RegisterType<MemberHashUpdaterFacade>()
                    .As<IMemberHashUpdaterFacade>();

                // Restarter and retry counter are singletons, so any count or restart state they
                // keep survives across every resolution for the container's lifetime.
                builder.RegisterType<SyncRestarter>()
                    .As<ISyncRestarter>()
                    .SingleInstance();

                builder.RegisterType<SyncRestartValidation>()
                    .As<ISyncRestartValidation>();

                builder.RegisterType<RetryCounter>()
                    .As<IRetryCounter>()
                    .SingleInstance();

                // Per-dependency, like most of the hash and conflict components below, so each
                // consumer works with its own instance.
                builder.RegisterType<RootChashesEvaluator>()
                    .As<IRootChashesEvaluator>();
                
                builder.RegisterType<SyncErrorClassification>()
                    .As<ISyncErrorClassification>();
                
                builder.RegisterType<SyncSessionFactory>()
                    .As<ISyncSessionFactory>();

                builder.RegisterType<MemberHashesInvalidator>()
                    .As<IMemberHashesInvalidator>();
                
                builder.RegisterType<HashInvalidationRules>()
                    .As<IHashInvalidationRules>();

                builder.RegisterType<CloudMemberHashesCalculator>()
                    .As<ICloudMemberHashesCalculator>();

                builder.RegisterType<MemberHashesUpdater>()
                        .As<IMemberHashesUpdater>();

                builder.RegisterType<WorkItemInitializer>()
                    .As<IWorkItemInitializer>();
                
                // The conflict components that follow are all per-dependency. Conflict state
                // carried between them has to travel through method calls or singletons rather
                // than shared instances.
                builder.RegisterType<ConflictSolver>()
                    .As<IConflictSolver>();

                builder.RegisterType<PreSyncConflictSolver>()
                    .As<IPreSyncConflictSolver>();

                builder.RegisterType<MasterConflictSolver>()
                    .As<IMasterConflictSolver>();

                builder.RegisterType<R2LConflictHandler>()
                    .As<IR2LConflictHandler>();

                builder.RegisterType<R2LConflictUtils>()
                    .As<IR2LConflictUtils>();

                builder.RegisterType<L2RConflictAnalyzer>()
                    .As<IL2RConflictAnalyzer>();

                builder.RegisterType<L2RConflictHandler>()
                    .As<IL2RConflictHandler>();

                builder.RegisterType<CacheCleaner>()
                    .As<ICacheCleaner>();

                builder.RegisterType<StateResolver>()
                    .As<IStateResolver>();

                // The state machine, the current run and the resync request are singletons, so
                // every component that resolves them observes the same machine and run.
                builder.RegisterType<SyncStateMachine>()
                    .As<ISyncStateMachine>()
                    .SingleInstance();

                builder.RegisterType<SyncRun>()
                    .As<ISyncRun>()
                    .SingleInstance();

                builder.RegisterType<ResyncRequest>()
                    .As<IResyncRequest>()
                    .SingleInstance();
                
                // Unlike ResyncRequest just above, this has the default lifetime, so each consumer
                // gets its own request object.
                builder.RegisterType<AliasChangedRequest>()
                    .As<IAliasChangedRequest>();

                // Placed mid-list; its position only matters if it registers a service that is
                // also registered elsewhere in this method.
                AddCoreRegistrations(builder);
                
                // The supervisor is per-dependency while Reconnection is a singleton, so every
                // supervisor instance receives the same Reconnection object.
                builder.RegisterType<WebSocketConnectionSupervisor>()
                    .As<IWebSocketConnectionSupervisor>();

                builder.RegisterType<Reconnection>()
                    .As<IReconnection>()
                    .SingleInstance();

                // Shared stopper, so a stop requested through one consumer is seen by all others
                // holding IServiceStopper.
                builder.RegisterType<ServiceStopper>()
                    .As<IServiceStopper>()
                    .SingleInstance();

                builder.RegisterType<AsyncSyncStateMachineControlFactory>()
                    .As<IAsyncSyncStateMachineControlFactory>();
                
                builder.RegisterType<RemoveRecreateCaseHandler>()
                    .As<IRemoveRecreateCaseHandler>();
                
                // One state-machine event manager for the whole container, matching the singleton
                // state machine it serves.
                builder.RegisterType<SyncStateMachineEventManager>()
                    .As<ISyncStateMachineEventManager>()
                    .SingleInstance();

                builder.RegisterType<RemoteParentMtimeProvider>()
                    .As<IRemoteParentMtimeProvider>();

                // The strategy classes from here on are registered under their concrete type only,
                // with no interface. A consumer must request the class itself, for example as a
                // constructor parameter, a Func of it, or Resolve of it. Each request builds a new
                // object.
                builder.RegisterType<CreatePlainFolderRemotely>();
                builder.RegisterType<CreateCryptContainerRemotely>();
                builder.RegisterType<CreateCryptFolderRemotely>();

                // Strategies come in variants for plain folders, crypt containers and crypt
                // folders. Adding a new member kind means registering a matching concrete strategy
                // here, or resolving it fails.
                builder.RegisterType<RenameMovePlainFolderRemotelyStrategy>();
                builder.RegisterType<RenameMoveCryptContainerRemotelyStrategy>();
                builder.RegisterType<RenameMoveCryptFolderRemotelyStrategy>();

                builder.RegisterType<RenameMovePlainFolderLocalMemberStrategy>();
                builder.RegisterType<RenameMoveCryptContainerLocalMemberStrategy>();
                builder.RegisterType<RenameMoveCryptFolderLocalMemberStrategy>();

                builder.RegisterType<CreatePlainFileRemotely>();
                builder.RegisterType<CreateCryptFileRemotely>();

                // Delete strategies split by direction (remote versus local) and by member kind,
                // with a separate remote variant for team folders.
                builder.RegisterType<DeletePlainFileRemotelyStrategy>();
                builder.RegisterType<DeleteCryptFileRemotelyStrategy>();
                builder.RegisterType<DeleteFolderRemotelyStrategy>();
                builder.RegisterType<DeleteTeamFolderRemotelyStrategy>();
                builder.RegisterType<DeletePlainFileLocallyStrategy>();
                builder.RegisterType<DeleteCryptFileLocallyStrategy>();
                builder.RegisterType<DeleteFolderLocallyStrategy>();

                builder.RegisterType<RenameMovePlainFileRemotelyStrategy>();
                builder.RegisterType<RenameMoveCryptFileRemotelyStrategy>();

                builder.RegisterType<RenameMovePlainFileLocalMemberStrategy>();
                builder.RegisterType<RenameMoveCryptFileLocalMemberStrategy>();

                builder.RegisterType<DefaultCreateFileLocally>();
                builder.RegisterType<CreateCryptFileLocally>();

                builder.RegisterType<UpdatePlainFileRemotelyStrategy>();
                builder.RegisterType<UpdateCryptFileRemotelyStrategy>();

                // The interrupted-create variants are registered separately from the plain R2L
                // modify strategies below, so each has to be registered on its own when added or
                // renamed.
                builder.RegisterType<R2LModifyR2LInterruptedCreatePlainFileStrategy>();
                builder.RegisterType<R2LModifyR2LInterruptedCreateCryptFileStrategy>();

                builder.RegisterType<R2LModifyPlainFileStrategy>();
                builder.RegisterType<R2LModifyCryptFileStrategy>();

                builder.RegisterType<UpdatePlainLocalMemberStrategy>();
                builder.RegisterType<UpdateCryptFileLocalMemberStrategy>();
                builder.RegisterType<UpdateCryptFolderLocalMemberStrategy>();
                builder.RegisterType<UpdateCryptContainerLocalMemberStrategy>();

                // The Master variants are distinct concrete types from the Update strategies
                // above; registering one does not make the other resolvable.
                builder.RegisterType<MasterUpdatePlainLocalMemberStrategy>();
                builder.RegisterType<MasterUpdateCryptFolderLocalMemberStrategy>();
                builder.RegisterType<MasterUpdateCryptFileLocalMemberStrategy>();
                builder.RegisterType<MasterUpdateCryptContainerLocalMemberStrategy>();

                builder.RegisterType<RemoteFileCreator>()
                    .As<IRemoteFileCreator>();

                builder.RegisterType<HandlePlainPidRebuildStrategy>();
                builder.RegisterType<HandleCryptPidRebuildStrategy>();

                // The metadata strategies are concrete-only, while their helpers are exposed
                // through interfaces, so the helpers can be replaced by registering another
                // implementation of the same interface later.
                builder.RegisterType<SyncPlainMetadataStrategy>();
                builder.RegisterType<SyncPlainMetadataStrategyHelper>()
                    .As<ISyncPlainMetadataStrategyHelper>();
                
                builder.RegisterType<SyncCryptMetadataStrategy>();
                builder.RegisterType<SyncCryptMetadataStrategyHelper>()
                    .As<ISyncCryptMetadataStrategyHelper>();

                // The factory is per-dependency. Any concrete strategy it obtains from the
                // container must be among the concrete-only registrations above.
                builder.RegisterType<SyncStrategyFactory>()
                    .As<ISyncStrategyFactory>();

                builder.RegisterType<FileAndFolderTypeIdentifier>()
                    .As<IFileAndFolderTypeIdentifier>();
                
                builder.RegisterType<RenameMoveCryptLocalMemberHelper>()
                    .As<IRenameMoveCryptLocalMemberHelper>();
                
                builder.RegisterType<CryptR2LPatcher>()
                    .As<ICryptR2LPatcher>();
                
                builder.RegisterType<MasterUpdateLocalMemberHelper>()
                    .As<IMasterUpdateLocalMemberHelper>();

                builder.RegisterType<LocalFolderCreator>()
                    .As<ILocalFolderCreator>();

                // Registers the general sync services, per-dependency ones first and singletons
                // after.
                AddServices(builder);

                // The member collector and member graph are singletons, so whatever graph one
                // consumer builds is the same object every other consumer sees.
                builder.RegisterType<ApiMemberCollector>()
                    .As<IApiMemberCollector>()
                    .SingleInstance();

                builder.RegisterType<MemberGraph>()
                    .As<IMemberGraph>()
                    .SingleInstance();

                // A new utility factory is created for each consumer.
                builder.RegisterType<SyncDataStoreUtilityFactory>()
                    .As<ISyncDataStoreUtilityFactory>();

                // Registers the walkers and successor providers used to traverse member trees.
                AddMemberTraversalRegistrations(builder);

                // One worker service for the whole process container.
                builder.RegisterType<SyncWorkerService>()
                    .As<ISyncWorkerService>()
                    .SingleInstance();

                // Per-dependency traversal rules; they are not shared with the walkers.
                builder.RegisterType<HierarchyTraversionRules>()
                    .As<IHierarchyTraversionRules>();

                // The IPC client, host, communicator and request handler are each singletons, so
                // one communication channel object of each kind exists per container.
                builder.RegisterType<SyncToAppCommunicationClient>()
                    .As<ISyncToAppCommunicationClient>()
                    .SingleInstance();

                builder.RegisterType<AppToSyncCommunicationHost>()
                    .As<IAppToSyncCommunicationHost>()
                    .SingleInstance();

                builder.RegisterType<SyncToAppCommunicator>()
                    .As<ISyncToAppCommunicator>()
                    .SingleInstance();

                builder.RegisterType<AppToSyncRequestHandler>()
                    .As<IAppToSyncRequestHandler>()
                    .SingleInstance();

                builder.RegisterType<ClassicSyncRunRootDataFactory>()
                    .As<IClassicSyncRunRootDataFactory>();

                // The desktop.ini whitelist is exposed as the generic IFilterWhitelist, so
                // consumers asking for that interface receive this implementation.
                builder.RegisterType<DesktopIniWhitelist>()
                    .As<IFilterWhitelist>();

                // The factory is per-dependency while the client below is a singleton, so there is
                // one shared WebSocket client however many factories are created.
                builder.RegisterType<WebSocketFactory>()
                    .As<IWebSocketFactory>();

                builder.RegisterType<WebSocketClient>()
                    .As<IWebSocketClient>()
                    .SingleInstance();

                builder.RegisterType<WebSocketService>()
                    .As<IWebSocketService>()
                    .SingleInstance();

                // A single lifetime watcher is shared by all consumers.
                builder.RegisterType<SyncLifetimeWatcher>()
                    .As<ISyncLifetimeWatcher>()
                    .SingleInstance();

                // Registers the checks that run before a sync for folders missing locally.
                AddPresyncInvalidLocalInfrastructureHandling(builder);

                // Registers IP-property and port-scanning helpers.
                CommonRegistrations(builder);

                // Runs last, so its registrations override any earlier registration of the same
                // service, including those from CryptIoCConfig.
                AddCryptRegistrations(builder);
            }
        }

        /// <summary>
        /// The first block uses the default lifetime, giving a new object per resolution. The block
        /// after the Singletons marker mostly uses SingleInstance.
        /// </summary>
        private static void AddServices(ContainerBuilder builder)
        {
            builder.RegisterType<AccumulatingBufferFactory>()
                .As<IAccumulatingBufferFactory>();
            
            builder.RegisterType<AccumulatingChashCalculatorFactory>()
                .As<IAccumulatingChashCalculatorFactory>();
            
            builder.RegisterType<ConflictNameProvider>()
                .As<IConflictNameProvider>();
            
            builder.RegisterType<CreatedHandler>()
                .As<ICreatedHandler>();
            
            builder.RegisterType<CryptFileComparer>()
                .As<ICryptFileComparer>();
            
            builder.RegisterType<FileComparer>()
                .As<IFileComparer>();
            
            builder.RegisterType<FileService>()
                .As<IFileService>();

            // The default excluded-path checker is the one handed to every consumer of
            // IExcludedPathChecker unless something registered later supplies another.
            builder.RegisterType<DefaultExcludedPathChecker>()
                .As<IExcludedPathChecker>();
            
            builder.RegisterType<FileSystemEntryValueProvider>()
                .As<IFileSystemEntryValueProvider>();
            
            builder.RegisterType<FileSystemEnumerator>()
                .As<IFileSystemEnumerator>();
            
            builder.RegisterType<FileSystemInfoConverter>()
                .As<IFileSystemInfoConverter>();
            
            // The FSW-based enumeration service is the implementation bound to
            // IFileSystemEnumerationService, alongside the FSW changeset service registered in
            // AddRegistrations.
            builder.RegisterType<FswFileSystemEnumerationService>()
                .As<IFileSystemEnumerationService>();
            
            builder.RegisterType<IgnoredFoldersProvider>()
                .As<IIgnoredFoldersProvider>();
            
            builder.RegisterType<InsertCheckedSubscriptionCommand>()
                .As<IInsertCheckedSubscriptionCommand>();
            
            builder.RegisterType<L2RMissedElementMover>()
                .As<IL2RMissedElementMover>();
            
            builder.RegisterType<L2RPatchService>()
                .As<IL2RPatchService>();

            builder.RegisterType<LocalFileCreator>()
                .As<ILocalFileCreator>();

            builder.RegisterType<LocalPathNormalizer>()
                .As<ILocalPathNormalizer>();
            
            builder.RegisterType<LocalPathService>()
                .As<ILocalPathService>();
                
            builder.RegisterType<SyncIndependentLocalPathService>()
                .As<ISyncIndependentLocalPathService>();

            builder.RegisterType<LocalPathValidator>()
                .As<ILocalPathValidator>();
            
            builder.RegisterType<MemberNameValidator>()
                .As<IMemberNameValidator>();
            
            builder.RegisterType<MembersToSyncHandlerInitializer>()
                .As<IMembersToSyncHandlerInitializer>();
            
            builder.RegisterType<NhashAndParentComparer>()
                .As<INhashAndParentComparer>();
            
            builder.RegisterType<NhashPidService>()
                .As<INhashPidService>();
            
            // The NTFS finder and case corrector are the implementations bound to these
            // interfaces; no other file system variant is registered in this file.
            builder.RegisterType<NtfsFileSystemEntryFinder>()
                .As<INtfsFileSystemEntryFinder>();
            
            builder.RegisterType<NtfsLetterCaseCorrector>()
                .As<INtfsLetterCaseCorrector>();
            
            builder.RegisterType<OverlayIconPathValidation>()
                .As<IOverlayIconPathValidation>();
            
            builder.RegisterType<OverlayIconStatusAnalyzer>()
                .As<IOverlayIconStatusAnalyzer>();
            
            builder.RegisterType<PathExclusionRuleFactory>()
                .As<IPathExclusionRuleFactory>();
            
            builder.RegisterType<R2LPatchProvider>()
                .As<IR2LPatchProvider>();
            
            builder.RegisterType<R2LPatchService>()
                .As<IR2LPatchService>();

            builder.RegisterType<RenameMoveLocallyService>()
                .As<IRenameMoveLocallyService>();
            
            builder.RegisterType<RenameMoveRemotelyService>()
                .As<IRenameMoveRemotelyService>();
            
            builder.RegisterType<ShareMemberProvider>()
                .As<IShareMemberProvider>();
            
            builder.RegisterType<SizeAndChashComparer>()
                .As<ISizeAndChashComparer>();
            
            builder.RegisterType<SizeChashFileService>()
                .As<ISizeChashFileService>();
            
            builder.RegisterType<SizeChashService>()
                .As<ISizeChashService>();
            
            builder.RegisterType<SyncFolderWatcherFactory>()
                .As<ISyncFolderWatcherFactory>();

            builder.RegisterType<SyncMemberFinalizationService>()
                .As<ISyncMemberFinalizationService>();

            // Pass and step services are per-dependency, so each consumer gets its own instance.
            builder.RegisterType<SyncPass1Service>()
                .As<ISyncPass1Service>();

            builder.RegisterType<SyncStep1Service>()
                .As<ISyncStep1Service>();
            
            // Singletons:
            
            builder.RegisterType<BackgroundServiceManager>()
                .As<IBackgroundServiceManager>()
                .SingleInstance();

            // Each singleton below captures its constructor dependencies once. A per-dependency
            // service injected into one of them is effectively shared for the container's life,
            // through that singleton.
            builder.RegisterType<ChashService>()
                .As<IChashService>()
                .SingleInstance();
            
            builder.RegisterType<ConflictOnPresync>()
                .As<IConflictOnPresync>()
                .SingleInstance();
            
            // The create, delete, update and transfer services in this block are shared, so
            // progress or queues they keep are common to every caller.
            builder.RegisterType<CreateLocallyService>()
                .As<ICreateLocallyService>()
                .SingleInstance();
            
            builder.RegisterType<CurrentUserUpdater>()
                .As<ICurrentUserUpdater>()
                .SingleInstance();
            
            builder.RegisterType<DatetimeTimestampService>()
                .As<IDatetimeTimestampService>()
                .SingleInstance();
            
            builder.RegisterType<FastSafetyNameGenerator>()
                .As<IFastSafetyNameGenerator>()
                .SingleInstance();
            
            builder.RegisterType<FileSubscriptionChangeService>()
                .As<IFileSubscriptionChangeService>()
                .SingleInstance();
            
            builder.RegisterType<FileSystemService>()
                .As<IFileSystemService>()
                .SingleInstance();
            
            builder.RegisterType<FilesystemChange>()
                .As<IFilesystemChange>()
                .SingleInstance();

            builder.RegisterType<L2RCreateService>()
                .As<IL2RCreateService>()
                .SingleInstance();
            
            builder.RegisterType<L2RDeleteService>()
                .As<IL2RDeleteService>()
                .SingleInstance();
            
            builder.RegisterType<LocalToRemoteService>()
                .As<ILocalToRemoteService>()
                .SingleInstance();

            builder.RegisterType<LocalUpdateService>()
                .As<ILocalUpdateService>()
                .SingleInstance();

            builder.RegisterType<MasterSafetyNameService>()
                .As<IMasterSafetyNameService>()
                .SingleInstance();
            
            builder.RegisterType<MemberStatusService>()
                .As<IMemberStatusService>()
                .SingleInstance();
            
            // Not marked SingleInstance, so each resolution creates a new analyzer, unlike its
            // neighbours.
            builder.RegisterType<MemberSyncStatusAnalyzer>()
                .As<IMemberSyncStatusAnalyzer>();
            
            builder.RegisterType<MembersToSyncHandler>()
                .As<IMembersToSyncHandler>()
                .SingleInstance();
            
            builder.RegisterType<MetadataHandler>()
                .As<IMetadataHandler>()
                .SingleInstance();
            
            builder.RegisterType<MoveRecursivelyThroughLocalMembers>()
                .As<IMoveRecursivelyThroughLocalMembers>()
                .SingleInstance();
            
            builder.RegisterType<MtimeService>()
                .As<IMtimeService>()
                .SingleInstance();
            
            builder.RegisterType<PidRebuildService>()
                .As<IPidRebuildService>()
                .SingleInstance();
            
            builder.RegisterType<PostRecursionStepOnTraverseLocalMemberTree>()
                .As<IPostRecursionStepOnTraverseLocalMemberTree>()
                .SingleInstance();

            builder.RegisterType<PreRecursionStepOnTraverseLocalMemberTree>()
                .As<IPreRecursionStepOnTraverseLocalMemberTree>()
                .SingleInstance();

            builder.RegisterType<R2LDeleteService>()
                .As<IR2LDeleteService>()
                .SingleInstance();
            
            builder.RegisterType<RemoteToLocalService>()
                .As<IRemoteToLocalService>()
                .SingleInstance();
            
            builder.RegisterType<StorageService>()
                .As<IStorageService>()
                .SingleInstance();

            builder.RegisterType<SubscriptionService>()
                .As<ISubscriptionService>()
                .SingleInstance();
            
            // Download and upload progress are singletons, so readers and the services reporting
            // progress reach the same object.
            builder.RegisterType<SyncDownloadProgress>()
                .As<ISyncDownloadProgress>()
                .SingleInstance();

            builder.RegisterType<SyncDownloadService>()
                .As<ISyncDownloadService>()
                .SingleInstance();

            builder.RegisterType<SyncErrorsHelper>()
                .As<ISyncErrorsHelper>()
                .SingleInstance();
            
            builder.RegisterType<SyncUploadProgress>()
                .As<ISyncUploadProgress>()
                .SingleInstance();
            
            builder.RegisterType<SyncUploadService>()
                .As<ISyncUploadService>()
                .SingleInstance();

            builder.RegisterType<SyncableStateChangeService>()
                .As<ISyncableStateChangeService>()
                .SingleInstance();
            
            builder.RegisterType<TraverseLocalMemberTreeRecursion>()
                .As<ITraverseLocalMemberTreeRecursion>()
                .SingleInstance();

            // The Windows NTFS member validator is the implementation bound to the generic
            // IValidateMemberService.
            builder.RegisterType<WindowsNtfsValidateMemberService>()
                .As<IValidateMemberService>()
                .SingleInstance();
        }

        /// <summary>
        /// Both helpers use the default lifetime, so each consumer gets its own instance.
        /// </summary>
        private static void CommonRegistrations(ContainerBuilder builder)
        {
            builder.RegisterType<GlobalIpProperties>()
                .As<IGlobalIpProperties>();

            builder.RegisterType<PortScanner>()
                .As<IPortScanner>();
        }

        /// <summary>
        /// Registers one IState class for each SyncState key. The keyed states are looked up by
        /// key, for example through IIndex&lt;SyncState, IState&gt; or ResolveKeyed. Each lookup
        /// builds a new state object because none is SingleInstance.
        /// </summary>
        private static void AddCoreRegistrations(ContainerBuilder builder)
        {
            // The states are registered only under a key here, so a state for a SyncState value
            // with no line below cannot be obtained by key.
            builder.RegisterType<Idle>()
                .Keyed<IState>(SyncState.Idle);

            builder.RegisterType<Paused>()
                .Keyed<IState>(SyncState.Paused);

            builder.RegisterType<Running>()
                .Keyed<IState>(SyncState.Running);

            builder.RegisterType<Offline>()
                .Keyed<IState>(SyncState.Offline);
            
            builder.RegisterType<Suspended>()
                .Keyed<IState>(SyncState.Suspended);

            builder.RegisterType<Disabled>()
                .Keyed<IState>(SyncState.Disabled);

            builder.RegisterType<InsufficientStorage>()
                .Keyed<IState>(SyncState.InsufficientStorage);

            builder.RegisterType<Reconnecting>()
                .Keyed<IState>(SyncState.Reconnecting);

            builder.RegisterType<ApiNotAvailable>()
                .Keyed<IState>(SyncState.ApiNotAvailable);

            // Every state except Idle and Running has a WaitFor counterpart under its own key, for
            // example Paused and WaitForPause. WaitForCancellation has no matching non-waiting
            // state.
            builder.RegisterType<WaitForCancellation>()
                .Keyed<IState>(SyncState.WaitForCancellation);

            builder.RegisterType<WaitForPause>()
                .Keyed<IState>(SyncState.WaitForPause);

            builder.RegisterType<WaitForSuspended>()
                .Keyed<IState>(SyncState.WaitForSuspended);

            builder.RegisterType<WaitForDisabled>()
                .Keyed<IState>(SyncState.WaitForDisabled);

            builder.RegisterType<WaitForOffline>()
                .Keyed<IState>(SyncState.WaitForOffline);

            builder.RegisterType<WaitForInsufficientStorage>()
                .Keyed<IState>(SyncState.WaitForInsufficientStorage);

            builder.RegisterType<WaitForReconnecting>()
                .Keyed<IState>(SyncState.WaitForReconnecting);

            builder.RegisterType<WaitForApiNotAvailable>()
                .Keyed<IState>(SyncState.WaitForApiNotAvailable);

            builder.RegisterType<LoggerConfig>()
                .As<ILoggerConfig>();

            builder.RegisterType<AppToSyncRequestHandler>()
                .As<IAppToSyncCommunicationContract>()
                .SingleInstance();

            // The event manager proxy is a single shared object, so all consumers of
            // IApiServiceEventManager see the same event source.
            builder.RegisterType<ApiServiceEventManagerProxy>()
                .As<IApiServiceEventManager>()
                .SingleInstance();

            // One pipe recovery handler is shared by every consumer.
            builder.RegisterType<WcfPipeRecoveryHandler>()
                .As<IWcfPipeRecoveryHandler>()
                .SingleInstance();

            // One object serves both token interfaces, so a token set through
            // IOAuthAccessTokenUpdater is the one read through IOAuthAccessTokenHandler.
            builder.RegisterType<OAuthAccessTokenHandler>()
                .As<IOAuthAccessTokenHandler>()
                .As<IOAuthAccessTokenUpdater>()
                .SingleInstance();
        }

        /// <summary>
        /// Only closed generic types are registered. Walkers exist for ApiMember, CloudMember,
        /// LocalMember and SubscriptionInfo, member walkers for the first three, and successor
        /// provider factories only for CloudMember and LocalMember.
        /// </summary>
        private static void AddMemberTraversalRegistrations(ContainerBuilder builder)
        {
            builder.RegisterType<CloudMemberSuccessorProviderFactory>()
                .As<IWalkerSuccessorProviderFactory<CloudMember>>();
            
            builder.RegisterType<DepthFirstWalker<ApiMember>>()
                .As<IWalker<ApiMember>>();
            
            builder.RegisterType<DepthFirstWalker<CloudMember>>()
                .As<IWalker<CloudMember>>();

            builder.RegisterType<DepthFirstWalker<LocalMember>>()
                .As<IWalker<LocalMember>>();
            
            builder.RegisterType<DepthFirstWalker<SubscriptionInfo>>()
                .As<IWalker<SubscriptionInfo>>();

            builder.RegisterType<LocalMemberSuccessorProviderFactory>()
                .As<IWalkerSuccessorProviderFactory<LocalMember>>();
            
            builder.RegisterType<MemberWalker<ApiMember>>()
                .As<IMemberWalker<ApiMember>>();
            
            builder.RegisterType<MemberWalker<CloudMember>>()
                .As<IMemberWalker<CloudMember>>();

            builder.RegisterType<MemberWalker<LocalMember>>()
                .As<IMemberWalker<LocalMember>>();
        }
        
        /// <summary>
        /// All the presync missing-folder components are per-dependency, so each handling run gets
        /// fresh detection and adjustment objects.
        /// </summary>
        private static void AddPresyncInvalidLocalInfrastructureHandling(ContainerBuilder builder)
        {
            builder.RegisterType<MissingFolderValidation>()
                .As<IMissingFolderValidation>();
            
            builder.RegisterType<PresyncInvalidLocalInfrastructureHandling>()
                .As<IPresyncInvalidLocalInfrastructureHandling>();

            builder.RegisterType<MissingAliasDetection>()
                .As<IMissingAliasDetection>();
            
            builder.RegisterType<MissingTeamfolderDetection>()
                .As<IMissingTeamfolderDetection>();
            
            builder.RegisterType<MissingUsersfolderDetection>()
                .As<IMissingUsersfolderDetection>();
            
            builder.RegisterType<MissingFolderUnsubscribeCommand>()
                .As<IMissingFolderUnsubscribeCommand>();

            // The local-member and subscription table adjusters are registered separately, so each
            // must be present for a consumer that asks for it.
            builder.RegisterType<AdjustLocalMemberTableForMissingFolder>()
                .As<IAdjustLocalMemberTableForMissingFolder>();
            
            builder.RegisterType<AdjustSubscriptionTableForMissingFolder>()
                .As<IAdjustSubscriptionTableForMissingFolder>();
            
            builder.RegisterType<SubscriptionTableAdjustment>()
                .As<ISubscriptionTableAdjustment>();
        }
        
        /// <summary>
        /// The three Persist types are registered under their concrete type only. The rest bind
        /// interfaces, mostly per-dependency.
        /// </summary>
        private static void AddCryptRegistrations(ContainerBuilder builder)
        {
            builder.RegisterType<PersistPlainMember>();
            builder.RegisterType<PersistContainer>();
            builder.RegisterType<PersistCryptFolder>();
            
            builder.RegisterType<ApiPathBuilder>()
                .As<IApiPathBuilder>();

            builder.RegisterType<ChunkDecryptor>()
                .As<IChunkDecryptor>();

            builder.RegisterType<ContainerDeletionInfoCreator>()
                .As<IContainerDeletionInfoCreator>();

            builder.RegisterType<ContentKeyDecryptorService>()
                .As<IContentKeyDecryptorService>();

            builder.RegisterType<CryptContainerPathAnalyzer>()
                .As<ICryptContainerPathAnalyzer>();
            
            builder.RegisterType<CryptContainerPathAnalyzerHelper>()
                .As<ICryptContainerPathAnalyzerHelper>();

            builder.RegisterType<CryptIniFileInspector>()
                .As<ICryptIniFileInspector>();
            
            builder.RegisterType<CryptMemberProvider>()
                .As<ICryptMemberProvider>();

            builder.RegisterType<CryptMetaDataPersister>()
                .As<ICryptMetaDataPersister>();

            builder.RegisterType<CryptMetaDataProvider>()
                .As<ICryptMetaDataProvider>();

            builder.RegisterType<CryptMetaDataTransactionPersister>()
                .As<ICryptMetaDataTransactionPersister>();
                
            builder.RegisterType<CryptPatchCreator>()
                .As<ICryptPatchCreator>();

            builder.RegisterType<CryptRelatedFilesAsDeletedMarker>()
                .As<ICryptRelatedFilesAsDeletedMarker>();

            builder.RegisterType<FastContentKeyDecryptor>()
                .As<IFastContentKeyDecryptor>();

            builder.RegisterType<FileKeyDecryptor>()
                .As<IFileKeyDecryptor>();

            builder.RegisterType<L2RCryptContentComparer>()
                .As<IL2RCryptContentComparer>();

            builder.RegisterType<LocalCryptContainerCreator>()
                .As<ILocalCryptContainerCreator>();

            builder.RegisterType<MasterContentKeyDecryptorService>()
                .As<IMasterContentKeyDecryptorService>();
            
            builder.RegisterType<MetadataApiNameProvider>()
                .As<IMetadataApiNameProvider>();

            builder.RegisterType<MetadataApiPathProvider>()
                .As<IMetadataApiPathProvider>();
            
            builder.RegisterType<MetadataCollector>()
                .As<IMetadataCollector>();

            builder.RegisterType<NameDecryptor>()
                .As<INameDecryptor>();

            builder.RegisterType<ValidPathStrategyFactory>()
                .As<IValidPathStrategyFactory>();

            // The unsynced container finder and the presync ini collector are singletons, so
            // anything collected before a sync is still available later. The post-sync cleaner
            // below gets a new instance per resolution.
            builder.RegisterType<UnsyncedContainerFinder>()
                .As<IUnsyncedContainerFinder>()
                .SingleInstance();
            
            builder.RegisterType<PresyncContainerIniCollector>()
                .As<IPresyncContainerIniCollector>()
                .SingleInstance();
            
            builder.RegisterType<PostsyncContainerIniCleaner>()
                .As<IPostsyncContainerIniCleaner>();
        }

        /// <summary>
        /// The mapper is created once per call to this method and handed to the container as a
        /// finished object.
        /// </summary>
        private static void AddAutoMapperRegistrations(ContainerBuilder builder)
        {
            var mapper = AutoMapperConfig.Initialize();
            // RegisterInstance makes every IMapper resolution return this same mapper; the
            // container never constructs another one.
            builder.RegisterInstance(mapper).As<AutoMapper.IMapper>();
        }
    }
}
