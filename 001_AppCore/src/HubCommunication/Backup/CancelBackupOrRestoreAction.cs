/*
 * Handles the UI's cancel request by aborting whatever backup or restore the shared state context
 * is running, then clearing any recorded restore errors. It always answers with a cancel response.
 * Failures are logged rather than passed on, so the UI gets its reply even if aborting throws.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.BackupAndRestore.StateMachine;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Logging;
using HubMessageNames = Hub.Common.HubMessageNames;

namespace App.Core.HubCommunication.Backup
{
    public class CancelBackupOrRestoreAction : IHubAction
    {
        private readonly IBackupAndRestoreStateContext _backupAndRestoreStateContext;
        private readonly IErrorController _errorController;
        private readonly ILogger _logger;

        public CancelBackupOrRestoreAction(
            IBackupAndRestoreStateContext backupAndRestoreStateContext,
            IErrorController errorController,
            ILogger logger)
        {
            _backupAndRestoreStateContext = backupAndRestoreStateContext;
            _errorController = errorController;
            _logger = logger;
        }

        public async Task Execute(HubActionChannel channel)
        {
            try
            {
                AbortBackupOrRestore();
            }
            catch (Exception exception)
            {
                _logger.Error(exception.Message, exception);
            }

            // This is sent outside the try, so the reply goes out whether or not the abort
            // succeeded; it carries no data.
            await channel.Send(HubMessageNames.App2Ui.CancelBackupOrRestoreResponse);
        }

        private void AbortBackupOrRestore()
        {
            _backupAndRestoreStateContext.Abort();
            // Runs only after Abort returns; if Abort throws, this cleanup is skipped and the
            // exception is logged by Execute.
            CleanupRestoreErrors();
        }

        private void CleanupRestoreErrors()
        {
            if (_errorController.GetRestoreErrors().Any())
            {
                _errorController.ResetRestoreErrors();
            }
        }
    }
}
