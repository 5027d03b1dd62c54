/*
 * Picks how a sync folder is moved: a plain copy strategy when the old and new paths start on
 * different drives, and otherwise a move that can fall back to copying. The selector passes itself
 * to the fallback strategy so that the strategy can later ask it for a copy strategy.
 */
using App.Core.IPC;
using Common.Enumerations;
using Common.Logging;
using Core.Services;

namespace App.Core.Services.MoveStrategies
{
    public class SyncFolderMoveStrategySelector : ISyncFolderMoveStrategySelector
    {
        private readonly IIoService _ioService;
        private readonly ILuidFactory _luidFactory;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILogger _logger;
        private readonly ISyncFolderService _syncFolderService;

        public SyncFolderMoveStrategySelector(ISyncFolderService syncFolderService, IIoService ioService, ILuidFactory luidFactory, IAppToSyncCommunicator appToSyncCommunicator, ILogger logger)
        {
            _ioService = ioService;
            _luidFactory = luidFactory;
            _appToSyncCommunicator = appToSyncCommunicator;
            _logger = logger;
            _syncFolderService = syncFolderService;
        }

        public ISyncFolderMoveStrategy CreateBestStrategy(string oldPath, string newPath)
        {
            if (DidDriveChange(oldPath, newPath))
            {
                _logger.Info("move with drive change");
                return CreateCopyStrategy();
            }

            return new SyncFolderMoveWithCopyFallbackStrategy(_syncFolderService, this);
        }

        public ISyncFolderMoveStrategy CreateCopyStrategy()
        {
            // A new copier and a new strategy are built on each call.
            return new SyncFolderCopyStrategy(new SyncFolderCopier(_ioService, _luidFactory, _appToSyncCommunicator, _logger), _appToSyncCommunicator);
        }

        private static bool DidDriveChange(string oldPath, string newPath)
        {
            // Compares only the first character, and case-sensitively: "C:\a" to "D:\b" counts as
            // a change, and so does "c:\a" to "C:\b". An empty newPath makes Substring throw.
            return !oldPath.StartsWith(newPath.Substring(0, 1));
        }
    }
}
