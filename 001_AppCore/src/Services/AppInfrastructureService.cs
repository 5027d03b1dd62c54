/*
 * Prepares the app's folders on disk and checks whether its stored databases can be used. The
 * common app data folders are created when missing and the repositories folder is marked Hidden
 * and NotContentIndexed, as is the per-user folder. The local sync folder and its downloads folder
 * are created only once the sync folder is initialized. The database checks combine a
 * file-existence test with two repository queries to decide validity and whether a start counts as
 * a reinstall. Account databases are initialized in a fixed sequence, and the user data folder can
 * be cleared for a resync while named files are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App.Core.BackupAndRestore;
using App.Core.Helper;
using App.Core.Utils.HardDriveManager;
using Common;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Common.Logging;
using Common.Services.AppService;
using Common.Services.OperationSystemService;
using Common.Services.PathProvider;
using Common.UserManagement;
using Core;
using Core.Crypt;
using Core.DB;
using Core.MultifolderInterfaces;
using Core.Services;
using Core.Sync;

namespace App.Core.Services
{
    public class AppInfrastructureService : IAppInfrastructureService
    {
        private readonly ISyncFolder _syncFolder;
        private readonly ISafeIoService _safeIoService;
        private readonly IAppService _appService;
        private readonly ILocalSnapshotRepository _localSnapshotRepository;
        private readonly ISubscriptionRepository _subscriptionRepository;
        private readonly ICloudSnapshotRepository _cloudSnapshotRepository;
        private readonly IMarketingMessageRepository _marketingMessageRepository;
        private readonly IFile _file;
        private readonly ISyncDbContext _syncDbContext;
        private readonly IMultifolderFeatureContext _multifolderFeatureContext;
        private readonly ICryptContainerRepository _cryptContainerRepository;
        private readonly ILogger _logger;
        private readonly IDirectory _directory;
        private readonly IUserKeyPathProvider _userKeyPathProvider;
        private readonly IBackupSettingsJsonPathProvider _backupSettingsJsonPathProvider;
        private readonly ILocalAppDataUserAccountFolderPathProvider _pathProvider;
        private readonly IAliasRoot _aliasRoot;
        private readonly IDownloadsFolderService _downloadsFolderService;

        
        public AppInfrastructureService(ILogger logger, ISafeIoService safeIoService, IAppService appService,
            ILocalSnapshotRepository localSnapshotRepository, ISubscriptionRepository subscriptionRepository,
            ICloudSnapshotRepository cloudSnapshotRepository, IMarketingMessageRepository marketingMessageRepository,
            IFile file,
            ISyncDbContext syncDbContext,
            ICryptContainerRepository cryptContainerRepository, IDirectory directory,
            IUserKeyPathProvider userKeyPathProvider,
            IBackupSettingsJsonPathProvider backupSettingsJsonPathProvider,
            ILocalAppDataUserAccountFolderPathProvider pathProvider,
            IMultifolderFeatureContext multifolderFeatureContext,
            IAliasRoot aliasRoot,
            IDownloadsFolderService downloadsFolderService, ISyncFolder syncFolder)
        {
            _safeIoService = safeIoService;
            _appService = appService;
            _localSnapshotRepository = localSnapshotRepository;
            _subscriptionRepository = subscriptionRepository;
            _cloudSnapshotRepository = cloudSnapshotRepository;
            _marketingMessageRepository = marketingMessageRepository;
            _file = file;
            _syncDbContext = syncDbContext;
            _cryptContainerRepository = cryptContainerRepository;
            _directory = directory;
            _userKeyPathProvider = userKeyPathProvider;
            _backupSettingsJsonPathProvider = backupSettingsJsonPathProvider;
            _pathProvider = pathProvider;
            _multifolderFeatureContext = multifolderFeatureContext;
            _aliasRoot = aliasRoot;
            _downloadsFolderService = downloadsFolderService;
            _syncFolder = syncFolder;
            _logger = logger;
        }
        
        /// <summary>
        /// The root app data folder is ensured before the repositories folder, and each step
        /// creates its folder only when it is missing, so calling this again creates nothing new.
        /// </summary>
        public void EnsureCommonAppDataFolders()
        {
            EnsureRootAppDataFolder();
            EnsureDbFolder();
        }

        private void EnsureDbFolder()
        {
            if (!Directory.Exists(_appService.LocalApplicationDataRepositoriesFolderPath))
            {
                _directory.CreateDirectory(_appService.LocalApplicationDataRepositoriesFolderPath);
            }
            // The attributes are set on every call, not only right after creation, so an existing
            // folder that lost its Hidden flag gets it back.
            _safeIoService.SetDirectoryAttributes(_appService.LocalApplicationDataRepositoriesFolderPath,
                FileAttributes.Hidden | FileAttributes.NotContentIndexed);
        }

        public void EnsureUserDbFolder()
        {
            _logger.Info("EnsureUserDbFolder");
            var folderPath = _pathProvider.FolderPath;
            // Creation is skipped when the folder exists, but the hidden and not-indexed
            // attributes below are still applied each time.
            if (!Directory.Exists(folderPath))
            {
                _directory.CreateDirectory(folderPath);
            }

            //hide Database folder
            _safeIoService.SetDirectoryAttributes(folderPath, FileAttributes.Hidden | FileAttributes.NotContentIndexed);
        }

        public void EnsureLocalSyncFolderInfrastructure()
        {
            // Nothing is created when the sync folder is not initialized; such a call returns
            // without touching the disk.
            if (!_syncFolder.IsInitialized())
            {
                return;
            }

            if (!_syncFolder.Exists())
            {
                _directory.CreateDirectory(_syncFolder.SyncFolderPath);
            }

            // The downloads folder is ensured whether the sync folder was just created or already
            // existed.
            _downloadsFolderService.EnsureDownloadsFolder(_syncFolder.DownloadsFolderPath);
        }
        
        private void EnsureRootAppDataFolder()
        {
            var localAppDataFolderPath = _appService.LocalApplicationDataFolderPath;
            if (!Directory.Exists(localAppDataFolderPath))
            {
                _directory.CreateDirectory(localAppDataFolderPath);
            }
        }

        private bool HasSyncDb()
        {
            // Only the presence of the database file is tested here; its contents are checked by
            // the two root queries that follow in HasValidDatabase.
            var dbPath = _localSnapshotRepository.GetFullDbPath();
            var result = _file.Exists(dbPath);
            _logger.Info("SessionHelperService: HasSyncDb {0}", result);
            return result;
        }

        private bool DbHasLocalRootWithSubscription()
        {
            // A missing main root gives false without querying subscriptions; otherwise a
            // subscription must be found for the root's Id.
            var localMember = _aliasRoot.GetMainRoot();
            if (localMember == null)
            {
                return false;
            }
            return _subscriptionRepository.GetByLocalMemberId(localMember.Id) != null;
        }

        private bool DbHasCloudRoot()
        {
            // Exactly one cloud root counts as valid, so zero or two roots both make the database
            // invalid.
            return _cloudSnapshotRepository.GetRoot().Count == 1;
        }
        
        public bool IsReinstall(bool isNewUser)
        {
            // Example: an existing user (isNewUser false) whose database file is missing, with an
            // initialized sync folder, gives true; a new user never counts as a reinstall.
            return !isNewUser && !HasValidDatabase() && _syncFolder.IsInitialized();
        }

        public bool HasValidDatabase()
        {
            // The checks short-circuit left to right, so the repository queries run only after the
            // database file is found.
            return HasSyncDb() && DbHasLocalRootWithSubscription() && DbHasCloudRoot();
        }

        public void InitializeDbsForAccount()
        {
            _logger.Info("InitializeDbs");
            // The four stores are initialized in this order, one after another, with no check of
            // any result.
            _syncDbContext.InitializeDatabase();
            _marketingMessageRepository.InitializeDatabase();
            _cryptContainerRepository.InitializeDatabase();
            _multifolderFeatureContext.InitializeDatabase();
        }
        
        private List<string> GetSkippedEntriesForPrepareUserDataFolderForResync()
        {
            // These names are compared as suffixes of full entry paths, so the key file, backup
            // settings, the syncLog files numbered 0 to 4 and multifolder.db survive a resync.
            return new List<string>
            {
                _userKeyPathProvider.FileName,
                _backupSettingsJsonPathProvider.FileName,
                "syncLog.txt",
                "syncLog.0.txt",
                "syncLog.1.txt",
                "syncLog.2.txt",
                "syncLog.3.txt",
                "syncLog.4.txt",
                "multifolder.db"
            };
        }
        
        public void PrepareUserDataFolderForResync()
        {
            var skippedEntries = GetSkippedEntriesForPrepareUserDataFolderForResync();
            DeleteUserDataFolderWithout(skippedEntries);
        }

        private void DeleteUserDataFolderWithout(List<string> skippedEntries)
        {
            var userDataFolderFullPath = _pathProvider.FolderPath;
            // Every entry of the user data folder is passed to DeleteFile unless it matches a kept
            // name.
            foreach (var userDataFolderEntry in _directory.EnumerateFileSystemEntries(userDataFolderFullPath))
            {
                // An entry is kept when its full path ends with any listed name, e.g. a path
                // ending in "\syncLog.3.txt"; any other name ending with the same text is kept as
                // well.
                if (skippedEntries.Any(entry => userDataFolderEntry.EndsWith(entry)))
                {
                    continue;
                }
                _safeIoService.DeleteFile(userDataFolderEntry);
            }
        }
    }
}
