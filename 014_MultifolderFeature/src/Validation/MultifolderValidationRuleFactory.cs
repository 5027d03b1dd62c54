/*
 * Builds the individual multifolder validation rules on demand. The interface has one method per
 * rule. The internal implementation holds the adapters and services it receives in its constructor
 * and gives each rule only the ones that rule's constructor takes, while some rules are built with
 * no arguments at all. Every call creates a new rule object, so nothing is cached, and only the
 * injected services are shared between rules. Three rules instead get a service from
 * IoCContainer.Resolve at the moment they are built.
 */
using App.Core.Utils.HardDriveManager;
using Common.Adapter;
using Common.IoC;
using Common.Logging;
using Common.Services.AppService;
using Common.UserManagement;
using Core.API;
using Core.DB;
using Core.Services;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Validation.ValidationRules;
using App.Core;

namespace MultifolderFeature.Validation
{
    /// <summary>
    /// The provider, not the order of these members, decides which rules run together and in what
    /// order they are returned.
    /// </summary>
    public interface IMultifolderValidationRuleFactory
    {
        IMultifolderValidationRule GetNoFilesRule();
        IMultifolderValidationRule GetNoSymlinkRule();
        IMultifolderValidationRule GetNotRelatedToAliasRootRule();
        IMultifolderValidationRule GetNotExistingNameRule();
        IMultifolderValidationRule GetNotRelatedToMultifolderRule();
        IMultifolderValidationRule GetNotRelatedToTeamfolderRule();
        IMultifolderValidationRule GetNoSystemFolderRule();
        IMultifolderValidationRule GetNoPublicFoldersRule();
        IMultifolderValidationRule GetNotPathTooLongRule();
        IMultifolderValidationRule GetNoFenbeNixNameRule();
        IMultifolderValidationRule GetNoFileSystemLinkRule();
        IMultifolderValidationRule GetNotReadableFolderRule();
        IMultifolderValidationRule GetNoOtherSyncProviderRule();
        IMultifolderValidationRule GetNotWritableFolderRule();
        IMultifolderValidationRule GetNotOnFat32DriveRule();
        IMultifolderValidationRule GetNotOnLocalDriveRule();
        IMultifolderValidationRule GetConflictWithMultifolderCryptNameRule();
        IMultifolderValidationRule GetNoFolderNameWithCryptPrefixRule();
        IMultifolderValidationRule GetSyncNotDisabled();
        IMultifolderValidationRule NoBlacklistedNameRule();
        IMultifolderValidationRule RemoteNotFileRule();
    }

    /// <summary>
    /// Internal to its assembly, so other code reaches it only through
    /// IMultifolderValidationRuleFactory.
    /// </summary>
    internal class MultifolderValidationRuleFactory : IMultifolderValidationRuleFactory
    {
        private readonly IFile _fileAdapter;
        private readonly IUserCache _userCache;
        private readonly IMultifolderDataAccessFactory _multifolderDataAccessFactory;
        private readonly IPath _pathAdapter;
        private readonly IPathComparisonService _pathComparisonService;
        private readonly ISafeIoService _safeIoService;
        private readonly IDriveInfoFactory _driveInfoFactory;
        private readonly IHardDriveManager _hardDriveManager;
        private readonly IDirectoryInfoFactory _directoryInfoFactory;
        private readonly ILuidFactory _luidFactory;
        private readonly ILocalSnapshotRepository _localSnapshotRepository;
        private readonly IEnvironment _environment;
        private readonly ILogger _logger;

        /// <summary>
        /// Parameter order differs from field order (logger comes after the hard drive manager), so
        /// positional construction must follow this list. Each injected dependency is passed to at
        /// least one rule.
        /// </summary>
        public MultifolderValidationRuleFactory(
            IFile fileAdapter,
            IUserCache userCache,
            IMultifolderDataAccessFactory multifolderDataAccessFactory,
            IPath pathAdapter,
            IPathComparisonService pathComparisonService,
            ISafeIoService safeIoService,
            IDriveInfoFactory driveInfoFactory,
            IHardDriveManager hardDriveManager,
            ILogger logger,
            IDirectoryInfoFactory directoryInfoFactory,
            ILuidFactory luidFactory,
            ILocalSnapshotRepository localSnapshotRepository,
            IEnvironment environment)
        {
            _fileAdapter = fileAdapter;
            _userCache = userCache;
            _multifolderDataAccessFactory = multifolderDataAccessFactory;
            _pathAdapter = pathAdapter;
            _pathComparisonService = pathComparisonService;
            _safeIoService = safeIoService;
            _driveInfoFactory = driveInfoFactory;
            _hardDriveManager = hardDriveManager;
            _logger = logger;
            _directoryInfoFactory = directoryInfoFactory;
            _luidFactory = luidFactory;
            _localSnapshotRepository = localSnapshotRepository;
            _environment = environment;
        }

        public IMultifolderValidationRule GetNoFilesRule()
        {
            return new NoFilesRule();
        }

        public IMultifolderValidationRule GetNoSymlinkRule()
        {
            return new NoSymlinkRule();
        }

        public IMultifolderValidationRule GetNotRelatedToAliasRootRule()
        {
            // The path comparison service instance is shared by the alias root, multifolder,
            // teamfolder, system folder and public folder rules.
            return new NotRelatedToAliasRootRule(_userCache, _pathComparisonService);
        }

        public IMultifolderValidationRule GetNotExistingNameRule()
        {
            return new NotExistingNameRule(_directoryInfoFactory, _multifolderDataAccessFactory);
        }

        public IMultifolderValidationRule GetNotRelatedToMultifolderRule()
        {
            return new NotRelatedToMultifolderRule(_multifolderDataAccessFactory, _pathComparisonService);
        }

        public IMultifolderValidationRule GetNotRelatedToTeamfolderRule()
        {
            return new NotRelatedToTeamfolderRule(_userCache, _pathComparisonService);
        }

        public IMultifolderValidationRule GetNoSystemFolderRule()
        {
            return new NoSystemFolderRule(_pathComparisonService);
        }

        public IMultifolderValidationRule GetNoPublicFoldersRule()
        {
            return new NoPublicFoldersRule(_environment, _pathComparisonService);
        }

        public IMultifolderValidationRule GetNotPathTooLongRule()
        {
            // The same safe IO service goes to the path length, readable and writable rules.
            return new NotPathTooLongRule(_safeIoService);
        }

        public IMultifolderValidationRule GetNoFenbeNixNameRule()
        {
            return new NoFenbeNixNameRule();
        }

        public IMultifolderValidationRule GetNoFileSystemLinkRule()
        {
            return new NoFileSystemLinkRule();
        }

        public IMultifolderValidationRule GetNotReadableFolderRule()
        {
            // The logger is shared with NotOnLocalDriveRule; these two are the only rules given
            // one.
            return new NotReadableFolderRule(_logger, _safeIoService);
        }

        public IMultifolderValidationRule GetNoOtherSyncProviderRule()
        {
            return new NoOtherSyncProviderRule(_fileAdapter, _pathAdapter);
        }

        public IMultifolderValidationRule GetNotWritableFolderRule()
        {
            return new NotWritableFolderRule(_safeIoService);
        }

        public IMultifolderValidationRule GetNotOnFat32DriveRule()
        {
            // The drive checks use different services: the FAT32 rule gets drive info, while the
            // local drive rule gets the path adapter, the hard drive manager and the logger.
            return new NotOnFat32DriveRule(_driveInfoFactory);
        }

        public IMultifolderValidationRule GetNotOnLocalDriveRule()
        {
            return new NotOnLocalDriveRule(_pathAdapter, _hardDriveManager, _logger);
        }

        public IMultifolderValidationRule GetConflictWithMultifolderCryptNameRule()
        {
            // Needs the user cache, luid lookup and local snapshot repository together; this is
            // the only rule built with the snapshot repository.
            return new ConflictWithMultifolderCryptNameRule(_userCache, _luidFactory, _localSnapshotRepository);
        }

        public IMultifolderValidationRule GetNoFolderNameWithCryptPrefixRule()
        {
            return new NoFolderNameWithCryptPrefixRule();
        }

        public IMultifolderValidationRule GetSyncNotDisabled()
        {
            // Resolved from IoCContainer on every call rather than injected, so ISessionState must
            // be registered by the time a rule is requested, not when the factory is constructed.
            return new SyncNotDisabled(IoCContainer.Resolve<ISessionState>());
        }

        public IMultifolderValidationRule NoBlacklistedNameRule()
        {
            // Also resolved at call time; the factory holds no reference to the app service.
            return new NoBlacklistedNameRule(IoCContainer.Resolve<IAppService>());
        }

        public IMultifolderValidationRule RemoteNotFileRule()
        {
            // Combines a container-resolved provider with the injected user cache and path
            // adapter.
            return new RemoteNotFileRule(IoCContainer.Resolve<ISyncDirInfoProvider>(), _userCache, _pathAdapter);
        }
    }
}
