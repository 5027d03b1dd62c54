/*
 * Watches the sync folder tree for changes and feeds them to the sync machinery. Start creates a
 * recursive FileSystemWatcher and attaches one handler per event type. Each handler drops events
 * under ignored folders. It then records the affected path and its luid with the members-to-sync
 * handler, refreshes shell overlay icons, and sets the shared change flag before raising the
 * file-system-changed event. Handler failures are caught and logged, so no exception escapes from
 * the watcher's callback. Stop detaches everything and disposes the watcher; the factory builds
 * instances from the IoC container.
 */
using System;
using System.IO;
using System.Linq;
using Common.Adapter;
using Common.Logging;
using Core.Services;
using Sync.Persistence;
using Sync.Synchronization;

namespace Sync.Services
{
    public class SyncFolderWatcher : ISyncFolderWatcher
    {
        private readonly IFileService _fileService;
        private readonly IFilesystemChange _filesystemChange;
        private readonly IFileSystemService _fileSystemService;
        private readonly ILogger _logger;
        private readonly IMembersToSyncHandler _membersToSyncHandler;
        private readonly IPath _path;
        private readonly IShellItemService _shellItemService;
        private readonly ISyncDataStore _syncDataStore;
        /// <summary>
        /// Set by Start and read by every handler; the watcher raising those events is also created
        /// in Start, so the handlers never run before this is set.
        /// </summary>
        private string[] _ignoredFolderPaths;
        /// <summary>
        /// Null when not started or after Stop; Stop tests this before tearing down.
        /// </summary>
        private FileSystemWatcher _watcher;

        public SyncFolderWatcher(ILogger logger, IFileSystemService fileSystemService,
                                 IMembersToSyncHandler membersToSyncHandler, IShellItemService shellItemService,
                                 IFileService fileService, ISyncDataStore syncDataStore,
                                 IFilesystemChange filesystemChange, IPath path)
        {
            _fileSystemService = fileSystemService;
            _membersToSyncHandler = membersToSyncHandler;
            _shellItemService = shellItemService;
            _fileService = fileService;
            _syncDataStore = syncDataStore;
            _filesystemChange = filesystemChange;
            _logger = logger;
            _path = path;
        }

        public void Start(string syncFolderPath, string[] ignoredFolders)
        {
            _ignoredFolderPaths = ignoredFolders;

            _watcher = new FileSystemWatcher
            {
                Path = syncFolderPath,

                IncludeSubdirectories = true,

                NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Attributes |
                               NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime |
                               NotifyFilters.Security
            };

            _watcher.Changed += OnChanged;
            _watcher.Created += OnCreated;
            _watcher.Deleted += OnDeleted;
            _watcher.Renamed += OnRenamed;
            _watcher.Error += OnError;

            // Raising is enabled only after all handlers are attached, so no event arrives without
            // its handler.
            _watcher.EnableRaisingEvents = true;
            _logger.Info("FSW: started for root " + syncFolderPath);
        }

        public void Stop()
        {
            if (_watcher != null)
            {
                // Handlers are detached and raising is disabled before Dispose, so no handler runs
                // during teardown.
                _watcher.Changed -= OnChanged;
                _watcher.Created -= OnCreated;
                _watcher.Deleted -= OnDeleted;
                _watcher.Renamed -= OnRenamed;
                _watcher.Error -= OnError;

                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _logger.Info("FSW: stopped for root " + _watcher.Path);
                // Clearing the field makes a second Stop a no-op.
                _watcher = null;
            }
        }

        private void OnRenamed(object sender, RenamedEventArgs e)
        {
            try
            {
                // Both the new and the old path are tested, so a rename into or out of an ignored
                // folder is dropped.
                if (EventShouldBeIgnored(e.FullPath, e.OldFullPath))
                {
                    return;
                }

                _logger.Info("FSW: OnRenamed ({0} => {1})", e.OldFullPath, e.FullPath);

                // The renamed entry is recorded under its new path, and overlays are refreshed for
                // that new path.
                _membersToSyncHandler.AddMember(_fileService.GetLuid(e.FullPath), e.FullPath);
                _shellItemService.RefreshDirectoryOverlayIcons(e.FullPath);
                NotifyAboutFileSystemChange();
            }
            catch (Exception ex)
            {
                _logger.Warn("Failed to handle OnRenamed event for path: {0}", e?.FullPath ?? "unknown path", ex);
            }
        }

        private void OnDeleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (EventShouldBeIgnored(e.FullPath))
                {
                    return;
                }

                _logger.Info("FSW: OnDeleted ({0})", e.FullPath);

                // A delete records no member; overlays are refreshed for the parent directory of
                // the deleted path.
                _shellItemService.RefreshDirectoryOverlayIcons(_path.GetDirectoryName(e.FullPath));
                NotifyAboutFileSystemChange();
            }
            catch (Exception ex)
            {
                _logger.Warn("Failed to handle OnDeleted event for path: {0}", e?.FullPath ?? "unknown path", ex);
            }
        }

        private void OnCreated(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (EventShouldBeIgnored(e.FullPath))
                {
                    return;
                }

                var luid = _fileService.GetLuid(e.FullPath);
                _logger.Info("FSW: OnCreated ({0}, {1})", e.FullPath, luid);

                // An entry with no luid is dropped, and no change is signalled for it.
                if (string.IsNullOrEmpty(luid))
                {
                    return;
                }

                // Only a luid that is not already known as a local member is queued; for a known
                // luid, nothing is recorded or signalled.
                var member = _syncDataStore.FindLocalByLuid(luid);
                if (member == null)
                {
                    _membersToSyncHandler.AddMember(luid, e.FullPath);
                    NotifyAboutFileSystemChange();
                }
            }
            catch (Exception ex)
            {
                _logger.Warn("Failed to handle OnCreated event for path: {0}", e?.FullPath ?? "unknown path", ex);
            }
        }

        private void OnChanged(object sender, FileSystemEventArgs e)
        {
            try
            {
                if (EventShouldBeIgnored(e.FullPath))
                {
                    return;
                }

                var luid = _fileService.GetLuid(e.FullPath);
                _logger.Info("FSW: OnChanged ({0}, {1})", e.FullPath, luid);

                // Unlike OnCreated, a change is queued and signalled even when the luid is empty
                // or already known.
                _membersToSyncHandler.AddMember(luid, e.FullPath);
                _shellItemService.RefreshDirectoryOverlayIcons(e.FullPath);
                NotifyAboutFileSystemChange();
            }
            catch (Exception ex)
            {
                _logger.Warn("Failed to handle OnChanged event for path: {0}", e?.FullPath ?? "unknown path", ex);
            }
        }

        private void OnError(object sender, ErrorEventArgs e)
        {
            // The error is logged and a change is still signalled, because the watcher's Error
            // event can mean that notifications were dropped.
            _logger.Info("FSW: OnError => {0}", e.GetException());
            NotifyAboutFileSystemChange();
        }

        private bool EventShouldBeIgnored(params string[] paths)
        {
            // check if dir or file is in ignored folder
            return _ignoredFolderPaths.Any(ignoredFolder => paths.Any(p => p.StartsWith(ignoredFolder)));
        }

        private void NotifyAboutFileSystemChange()
        {
            // The flag stays set until something calls Reset on the shared IFilesystemChange; the
            // event is raised after the flag is set.
            _filesystemChange.SetFilesystemChanged();
            _fileSystemService.RaiseFilesystemChangedEvent();
        }
    }

    public class SyncFolderWatcherFactory : ISyncFolderWatcherFactory
    {
        /// <summary>
        /// Every dependency is resolved from the container on each call, and each call returns a
        /// new, unstarted watcher.
        /// </summary>
        public ISyncFolderWatcher CreateSyncFolderWatcher()
        {
            return new SyncFolderWatcher(Common.IoC.IoCContainer.Resolve<ILogger>(),
                Common.IoC.IoCContainer.Resolve<IFileSystemService>(),
                Common.IoC.IoCContainer.Resolve<IMembersToSyncHandler>(),
                Common.IoC.IoCContainer.Resolve<IShellItemService>(),
                Common.IoC.IoCContainer.Resolve<IFileService>(),
                Common.IoC.IoCContainer.Resolve<ISyncDataStore>(),
                Common.IoC.IoCContainer.Resolve<IFilesystemChange>(),
                Common.IoC.IoCContainer.Resolve<IPath>());
        }
    }
}
