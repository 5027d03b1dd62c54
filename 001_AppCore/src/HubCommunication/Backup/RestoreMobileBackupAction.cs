/*
 * Hub action for restoring a mobile backup. The constructor hand-builds its own pipeline from
 * injected services: a size validation, a RestoreBackupAction, and a RestoreSetupConfigFactory
 * without an item-list creator, all wrapped in a RestoreBackupActionExecutor. Execute reads the
 * RestoreMobileBackupRequest and hands it to the executor, which reports failures back over the
 * same channel.
 */
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.ErrorHandling;
using App.Core.BackupAndRestore.RestoreSetup;
using App.Core.BackupAndRestore.StateMachine;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Utils.HardDriveManager;
using Common.Adapter;
using Common.Logging;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.Backup
{
    public class RestoreMobileBackupAction : IHubAction
    {
        private readonly RestoreBackupActionExecutor _restoreBackupActionExecutor;

        public RestoreMobileBackupAction(
            IFileInfoFactory fileInfoFactory,
            IHardDriveManager hardDriveManager,
            IRestoreSizeCalculator restoreSizeCalculator,
            IBackupDataMapper backupDataMapper,
            IRestoreSetupInitializer restoreSetupInitializer,
            IRestoreProgress restoreProgress,
            ICurrentRestoreSettingsPreparer currentRestoreSettingsPreparer,
            IBackupAndRestoreStateContext backupAndRestoreStateContext,
            IErrorController errorController,
            ILogger logger
        )
        {
            // The mobile flow validates with RestoreSetupConfigSizeValidation, whereas the Windows
            // action uses WindowsRestoreSetupConfigValidation.
            var validation = new RestoreSetupConfigSizeValidation(fileInfoFactory, restoreSizeCalculator, hardDriveManager);

            var action = new RestoreBackupAction(backupAndRestoreStateContext, restoreProgress,
                currentRestoreSettingsPreparer, errorController, validation);
            // This is the two-argument factory constructor, so the item-list creator stays null.
            // That is enough here because the mobile Create overload does not use it.
            var factory = new RestoreSetupConfigFactory(backupDataMapper, restoreSetupInitializer);
            _restoreBackupActionExecutor = new RestoreBackupActionExecutor(logger, factory, action);
        }

        public async Task Execute(HubActionChannel channel)
        {
            RestoreMobileBackupRequest message = channel.GetMessageData<RestoreMobileBackupRequest>();
            await _restoreBackupActionExecutor.Execute(message, channel);
        }
    }
}
