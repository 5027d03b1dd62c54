/*
 * Runs a restore request shared by the Windows and mobile restore actions. Each overload has the
 * factory build a RestoreSetupConfig, then passes that config to the restore action. The UI hears
 * from this class only when something fails: either the restore response reports an error flag, or
 * an exception is turned into an UnknownError response. A successful restore sends nothing from
 * here.
 */
using System;
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.BackupAndRestore.RestoreSetup;
using App.Core.BackupAndRestore.StateMachine;
using App.Core.HubCommunication.SignalRBoilerplate;
using Common.Adapter;
using Common.Logging;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public class RestoreBackupActionExecutor
    {
        private readonly ILogger _logger;
        private readonly IRestoreSetupConfigFactory _restoreSetupConfigFactory;
        private readonly IRestoreBackupAction _restoreBackupAction;

        public RestoreBackupActionExecutor(
            ILogger logger,
            IRestoreSetupConfigFactory restoreSetupConfigFactory,
            IRestoreBackupAction restoreBackupAction
        )
        {
            _logger = logger;
            _restoreSetupConfigFactory = restoreSetupConfigFactory;
            _restoreBackupAction = restoreBackupAction;
        }

        public async Task Execute(RestoreWindowsBackupRequest request, HubActionChannel channel)
        {
            // Both overloads wrap factory creation and restore in the same catch. Any exception,
            // including one from a null config, is logged and reported as UnknownError.
            try
            {
                RestoreSetupConfig restoreSetupConfig = await _restoreSetupConfigFactory.Create(request);
                await ExecuteInternal(channel, restoreSetupConfig);
            }
            catch (Exception ex)
            {
                await SendUnknownError(channel, ex);
            }
        }

        public async Task Execute(RestoreMobileBackupRequest request, HubActionChannel channel)
        {
            try
            {
                RestoreSetupConfig restoreSetupConfig = await _restoreSetupConfigFactory.Create(request);
                await ExecuteInternal(channel, restoreSetupConfig);
            }
            catch (Exception ex)
            {
                await SendUnknownError(channel, ex);
            }
        }

        private async Task ExecuteInternal(HubActionChannel channel, RestoreSetupConfig restoreSetupConfig)
        {
            RestoreBackupResponse response = _restoreBackupAction.Restore(restoreSetupConfig);
            // The response goes back to the UI only when an error flag is set. A clean result is
            // not sent by this class.
            if (HasErrors(response))
            {
                await channel.Send(HubMessageNames.App2Ui.RestoreBackupResponse, response);
            }
        }

        /// <summary>
        /// Only three flags count as errors: UnknownError, NotEnoughSpaceError and EmptyRequest.
        /// Any other field of the response is ignored by this check.
        /// </summary>
        private static bool HasErrors(RestoreBackupResponse response)
        {
            if (response.UnknownError) return true;
            if (response.NotEnoughSpaceError) return true;
            if (response.EmptyRequest) return true;

            return false;
        }

        private async Task SendUnknownError(HubActionChannel channel, Exception ex)
        {
            // The logged message and stack stay on this side. The UI receives only the
            // UnknownError flag in a fresh response.
            _logger.Error(ex.Message, ex);
            await channel.Send(HubMessageNames.App2Ui.RestoreBackupResponse,
               new RestoreBackupResponse { UnknownError = true });
        }
    }
}
