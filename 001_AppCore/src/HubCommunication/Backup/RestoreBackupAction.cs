/*
 * Starts a restore after validating the requested setup. The configured validator decides whether
 * the request is empty or lacks disk space; either failure is recorded as a restore error and
 * flagged on the returned response. Any other result resets progress, prepares the current restore
 * settings and asks the state context to start restoring. The response is returned to the caller,
 * and nothing is sent from here.
 */
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.BackupAndRestore.RestoreSetup;
using App.Core.BackupAndRestore.StateMachine;
using Common.Enumerations;
using Common.Infrastructure;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    [NoIocRegistrationRequired]
    public class RestoreBackupAction : IRestoreBackupAction
    {
        private readonly IBackupAndRestoreStateContext _backupAndRestoreStateContext;
        private readonly IRestoreProgress _restoreProgress;
        private readonly ICurrentRestoreSettingsPreparer _currentRestoreSettingsPreparer;
        private readonly IRestoreSetupConfigValidation _restoreSetupConfigValidation;
        private readonly IErrorController _errorController;

        public RestoreBackupAction(
            IBackupAndRestoreStateContext backupAndRestoreStateContext,
            IRestoreProgress restoreProgress,
            ICurrentRestoreSettingsPreparer currentRestoreSettingsPreparer,
            IErrorController errorController,
            IRestoreSetupConfigValidation restoreSetupConfigValidation)
        {
            _backupAndRestoreStateContext = backupAndRestoreStateContext;
            _restoreProgress = restoreProgress;
            _currentRestoreSettingsPreparer = currentRestoreSettingsPreparer;
            _restoreSetupConfigValidation = restoreSetupConfigValidation;
            _errorController = errorController;
            _errorController = errorController;
        }

        public RestoreBackupResponse Restore(RestoreSetupConfig config)
        {
            var response = new RestoreBackupResponse();
            // ValidateRestore fills in the response as a side effect; a valid request returns it
            // with no flags set.
            if (ValidateRestore(config, response))
            {
                DoRestore(config);
            }

            return response;
        }

        private bool ValidateRestore(RestoreSetupConfig restoreSetupConfig, RestoreBackupResponse response)
        {
            var validationResult = _restoreSetupConfigValidation.Validate(restoreSetupConfig);
            // Which results can occur depends on the validator supplied: the size-only validator
            // never returns EmptyRequest, while the Windows one checks for an empty selection
            // first. Any result other than the two handled here lets the restore proceed.
            if (validationResult == RestoreSetupConfigValidationResult.EmptyRequest)
            {
                _errorController.AddRestoreError(OperationExecutionError.RestoreNoDataError, restoreSetupConfig.RestorePath);
                response.EmptyRequest = true;
                return false;
            }
            if (validationResult == RestoreSetupConfigValidationResult.NotEnoughSpaceError)
            {
                response.NotEnoughSpaceError = true;
                // The space failure is stored under InsufficientDiscSpace, the kind
                // GetErrorsAction looks for to set HasInsufficientSpaceError.
                _errorController.AddRestoreError(OperationExecutionError.InsufficientDiscSpace, restoreSetupConfig.RestorePath);
                return false;
            }

            return true;
        }

        private void DoRestore(RestoreSetupConfig restoreSetupConfig)
        {
            // Progress is reset and settings are prepared before RequestRestore, so the restore
            // the state context starts sees the new selection and counts from zero.
            _restoreProgress.Reset();
            _currentRestoreSettingsPreparer.PrepareCurrentRestoreSettings(restoreSetupConfig);
            _backupAndRestoreStateContext.RequestRestore();
        }
    }
}
