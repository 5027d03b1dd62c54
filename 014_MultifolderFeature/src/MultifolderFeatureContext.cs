/*
 * Coordinates the multifolder feature by delegating to a data access factory, the sync process
 * communicator, the local folder structure, remote marker requests and the UI communicator. Data
 * access calls build a command or query from the factory and run it at once with Execute. Adding
 * starts in PrepareAdd, which disables sync, marks the session as having a multifolder
 * configuration pending and asks the UI to open the add wizard; ConfirmAdd or ConfirmMerge then
 * finish the add and report a result instead of throwing. Remove clears the remote marker first,
 * then disables sync, tears down the local side and re-enables sync in a finally block. The
 * remaining members answer queries about stored multifolders or forward single calls.
 */
using App.Core;
using App.Core.HubCommunication;
using App.Core.IPC;
using Common.Adapter;
using Common.Enumerations;
using Common.Logging;
using Core.API;
using Core.MultifolderInterfaces;
using Core.Services;
using MultifolderFeature.Common.DataAccess;
using MultifolderFeature.Common.Model;
using MultifolderFeature.Exceptions;
using MultifolderFeature.FolderLocking;
using MultifolderFeature.Validation;

namespace MultifolderFeature
{
    public class MultifolderFeatureContext : IMultifolderFeatureContext
    {
        /// <summary>
        /// Source of data access commands and queries; every use in this class calls Execute on
        /// what it returns.
        /// </summary>
        private readonly IMultifolderDataAccessFactory _multifolderDataAccess;
        private readonly IAppToSyncCommunicator _appToSyncCommunicator;
        private readonly ILuidFactory _luidFactory;
        private readonly IMultifolderValidator _multifolderValidator;
        private readonly IMultifolderLocalStructure _multifolderLocalStructure;
        private readonly IAppToUiCommunicator _appToUiCommunicator;
        private readonly IMultifolderCreate _multifolderCreate;
        private readonly ILogger _logger;
        private readonly ISessionState _sessionState;
        private readonly IMultifolderMarkerRequest _multifolderMarkerRequest;
        private readonly IMultifolderRemotely _multifolderRemotely;
        private readonly IPath _path;

        public MultifolderFeatureContext(
            IMultifolderDataAccessFactory multifolderDataAccess,
            IAppToSyncCommunicator appToSyncCommunicator,
            ILuidFactory luidFactory,
            IMultifolderValidator multifolderValidator,
            IMultifolderLocalStructure multifolderLocalStructure,
            IAppToUiCommunicator appToUiCommunicator,
            IMultifolderCreate multifolderCreate,
            ILogger logger,
            ISessionState sessionState,
            IMultifolderMarkerRequest multifolderMarkerRequest,
            IMultifolderRemotely multifolderRemotely,
            IPath path)
        {
            _multifolderDataAccess = multifolderDataAccess;
            _appToSyncCommunicator = appToSyncCommunicator;
            _luidFactory = luidFactory;
            _multifolderValidator = multifolderValidator;
            _multifolderLocalStructure = multifolderLocalStructure;
            _appToUiCommunicator = appToUiCommunicator;
            _multifolderCreate = multifolderCreate;
            _sessionState = sessionState;
            _multifolderMarkerRequest = multifolderMarkerRequest;
            _multifolderRemotely = multifolderRemotely;
            _path = path;
            _logger = logger;
        }

        public void InitializeDatabase()
        {
            _multifolderDataAccess.InitializeDatabase().Execute();
        }

        public void DisposeConnection()
        {
            _multifolderDataAccess
                .DisposeConnection()
                .Execute();
        }

        public async Task PrepareAdd(string localPath)
        {
            // DisableSync throws before any state changes if the sync process is not connected or
            // refuses, so the session state is set only once sync is off.
            DisableSync(MultifolderOperation.Add);

            _sessionState.CurrentSessionStateValue = SessionStateValue.MultifolderConfigurationPending;

            // Sync is re-enabled here only when preparing the wizard data or opening the wizard
            // throws, and that exception is logged and swallowed, so callers see a completed task;
            // on success this method leaves sync disabled.
            try
            {
                MultifolderAddWizardData multifolderAddWizardData = await _multifolderCreate.PrepareAdd(localPath);
                await _appToUiCommunicator.SendOpenMultifolderAddWizard(multifolderAddWizardData);
            }
            catch (Exception e)
            {
                _logger.Error("PrepareAdd failed for path: " + localPath, e);
                _appToSyncCommunicator.EnableSync();
            }
        }

        /// <summary>
        /// Every exception becomes Failure, so callers always receive a result and never an
        /// exception.
        /// </summary>
        public async Task<MultifolderAddResult> ConfirmAdd(string localPath)
        {
            try
            {
                return await _multifolderCreate.ByAdd(localPath);
            }
            catch (Exception e)
            {
                _logger.Error("ConfirmAdd failed for path: " + localPath, e);
                return MultifolderAddResult.Failure;
            }
        }

        public async Task<MultifolderAddResult> ConfirmMerge(string localPath)
        {
            // Same contract as ConfirmAdd: a failing merge is logged and reported as Failure
            // rather than thrown.
            try
            {
                return await _multifolderCreate.ByMerge(localPath);
            }
            catch (Exception e)
            {
                _logger.Error("ConfirmMerge failed for path: " + localPath, e);
                return MultifolderAddResult.Failure;
            }
        }

        public async Task Remove(string path)
        {
            // The remote marker is cleared before sync is touched; if Unmark reports false the
            // method throws NoConnectionToApi and no local state has changed.
            string apiPath = _multifolderRemotely.ToApiPath(path);
            if (!await _multifolderMarkerRequest.Unmark(apiPath))
            {
                throw new MultifolderOperationFailed(MultifolderOperation.Remove,
                    MultifolderOperationFailReason.NoConnectionToApi);
            }

            // If DisableSync throws, the try block is never entered, so EnableSync is not called
            // for a sync that was never disabled.
            DisableSync(MultifolderOperation.Remove);

            try
            {
                // The teardown runs in a fixed order: unlock the folder, remove its local
                // infrastructure, look up its luid and uninitialize it in the sync process, delete
                // the stored record, then invalidate the root hash.
                _multifolderLocalStructure.UnlockSingleMultifolder(path);
                _multifolderLocalStructure.UninitializeSingleMultifolderInfrastructure(path);
                string luid = _luidFactory.GetLuidByPath(path);
                _appToSyncCommunicator.UninitializeMultifolderSds(luid);
                _multifolderDataAccess.RemoveByPathCommand(path).Execute();
                _appToSyncCommunicator.InvalidateRootCHash();
            }
            finally
            {
                // Runs even when a teardown step throws, so sync is not left disabled; the
                // exception still propagates to the caller.
                _appToSyncCommunicator.EnableSync();
            }
        }

        public async Task RemoveFromInitialSyncWithCrypt(string localPath)
        {
            // Unlike Remove, the Unmark result is ignored, sync is neither disabled nor
            // re-enabled, and the sync process is not told to uninitialize the folder.
            string apiPath = _multifolderRemotely.ToApiPath(localPath);
            await _multifolderMarkerRequest.Unmark(apiPath);
            _multifolderLocalStructure.UnlockSingleMultifolder(localPath);
            _multifolderLocalStructure.UninitializeSingleMultifolderInfrastructure(localPath);
            _multifolderDataAccess.RemoveByPathCommand(localPath).Execute();
        }

        public void RemoveFromOnboarding(string localPath)
        {
            // Only unlocks the folder and deletes its record; no remote marker or local
            // infrastructure is touched.
            _multifolderLocalStructure.UnlockSingleMultifolder(localPath);
            _multifolderDataAccess.RemoveByPathCommand(localPath).Execute();
        }

        public void RemoveBySyncRequest(string path)
        {
            // Does not unlock the folder or clear its remote marker; only the local infrastructure
            // and the stored record are removed.
            _multifolderLocalStructure.UninitializeSingleMultifolderInfrastructure(path);
            _multifolderDataAccess.RemoveByPathCommand(path).Execute();
        }

        public bool IsMultifolderByApiPath(string path)
        {
            // Compares lowercased remote paths, so "/Shared/Photos" matches "/shared/photos";
            // ToLower follows the current culture. With no multifolders stored the lambda never
            // runs, and the result is false even for a null path.
            return _multifolderDataAccess.AllMultifolders().Execute().Any(m => m.RemotePath.ToLower().Equals(path.ToLower()));
        }

        public bool CanAddMultifolder(string path)
        {
            // Short-circuits: the session state is checked only when the validator allows the
            // path.
            return (bool)_multifolderValidator.CanShowAddForShellExtension(path) &&
                   IsConnectedToCloud();
        }

        public bool CanRemoveMultifolder(string path)
        {
            // The path must already be a stored multifolder and the session must count as
            // connected.
            return _multifolderDataAccess.IsMultifolderQuery(path).Execute() &&
                   IsConnectedToCloud();
        }

        /// <summary>
        /// Any session state outside the four login and logout states counts as connected,
        /// including MultifolderConfigurationPending.
        /// </summary>
        private bool IsConnectedToCloud() =>
            _sessionState
                .CurrentSessionStateValue is not (SessionStateValue.NotLoggedIn or SessionStateValue.LoggingIn
                or SessionStateValue.LoggingOut or SessionStateValue.LoggedOut);

        public IList<string> GetMultifolderLuids()
        {
            return _multifolderDataAccess
                .GetMultifolderRootLuidsQuery()
                .Execute();
        }

        /// <summary>
        /// Shared guard for PrepareAdd and Remove: it returns only after sync has been disabled;
        /// otherwise it throws MultifolderOperationFailed tagged with the caller's operation and
        /// the reason NoAppToSyncConnection or SyncCanNotBeDisabled.
        /// </summary>
        private void DisableSync(MultifolderOperation operation)
        {
            if (!_appToSyncCommunicator.IsConnectionEstablished)
            {
                throw new MultifolderOperationFailed(operation,
                    MultifolderOperationFailReason.NoAppToSyncConnection);
            }

            if (!_appToSyncCommunicator.DisableSync())
            {
                throw new MultifolderOperationFailed(operation,
                    MultifolderOperationFailReason.SyncCanNotBeDisabled);
            }
        }

        public IEnumerable<string> GetMultifolderNames()
        {
            return _multifolderDataAccess
                .GetMultifolderNamesQuery()
                .Execute();
        }

        public IEnumerable<string> GetMultifolderPaths()
        {
            return _multifolderDataAccess
                .MultifolderRootPaths()
                .Execute();
        }

        public IEnumerable<MultifolderRootInfo> UserRelevantMultifolderRootInfos()
        {
            // The display name is the last segment of the local path, e.g. C:\Data\Photos gives
            // Photos. Because Select is deferred, the sync process is asked for each folder's size
            // only when the result is enumerated, once per folder on each enumeration.
            return _multifolderDataAccess
                .AllMultifolders()
                .Execute()
                .Select(m => new MultifolderRootInfo(_path.GetFileName(m.LocalPath),
                    m.LocalPath,
                    m.AddedDate,
                    _appToSyncCommunicator.GetMultifolderSize(m.LocalMemberLuid)));
        }

        public IEnumerable<MultifolderRootInfo> UserRelevantOnboardingMultifolderRootInfos()
        {
            // Same shape as UserRelevantMultifolderRootInfos, but the sync process is never asked
            // for a size.
            return _multifolderDataAccess
                .AllMultifolders()
                .Execute()
                .Select(m => new MultifolderRootInfo(_path.GetFileName(m.LocalPath),
                    m.LocalPath,
                    m.AddedDate,
                    0)); //No size at onboarding
        }

        public void InitializeMultifolder()
        {
            _appToSyncCommunicator.InitializeMultifolder();
        }

        public bool HasAnyMultifolder()
        {
            // True when at least one multifolder is stored; a count of 0 gives false.
            return _multifolderDataAccess
                .GetMultifolderCount()
                .Execute() > 0;
        }

        public void InitializeMultifolderInfrastructure()
        {
            _multifolderLocalStructure.InitializeMultifolderInfrastructure();
        }

        public void UnlockAllMultifolder()
        {
            _multifolderLocalStructure.UnlockAllMultifolder();
        }

        public void UnlockSingleMultifolder(string folderPath)
        {
            _multifolderLocalStructure.UnlockSingleMultifolder(folderPath);
        }

        public async Task UnmarkAllMultifolder()
        {
            // All remote paths go into a single Unmark call; with no multifolders an empty list is
            // sent, and the result of Unmark is not checked.
            IEnumerable<IMultifolder> multifolders = _multifolderDataAccess
                .AllMultifolders()
                .Execute();

            await _multifolderMarkerRequest.Unmark(multifolders
                .Select(m => m.RemotePath)
                .ToList());
        }

        public string GetCryptExportPath(string sourcePath, string targetPath)
        {
            return _multifolderLocalStructure.GetCryptExportPath(sourcePath, targetPath);
        }
    }
}
