/*
 * Hub action for restoring a Windows backup. The constructor hand-builds its own pipeline from
 * injected services: Windows-specific validation, a RestoreBackupAction, and a three-argument
 * RestoreSetupConfigFactory, all wrapped in a RestoreBackupActionExecutor. Execute reads the
 * RestoreWindowsBackupRequest and passes it to the executor, which sends error responses over the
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
    public class RestoreWindowsBackupAction : IHubAction
    {
        private readonly RestoreBackupActionExecutor _restoreBackupActionExecutor;

        public RestoreWindowsBackupAction(
            IRestoreSetupInitializer restoreSetupInitializer,
            IHardDriveManager hardDriveManager,
            IBackupAndRestoreStateContext backupAndRestoreStateContext,
            IRestoreItemListCreator restoreItemListCreator,
            IRestoreProgress restoreProgress,
            ICurrentRestoreSettingsPreparer currentRestoreSettingsPreparer,
            IFileInfoFactory fileInfoFactory,
            IRestoreSizeCalculator restoreSizeCalculator,
            ILogger logger,
            IBackupDataMapper dataMapper,
            IErrorController errorController
        )
        {
            // The Windows flow uses WindowsRestoreSetupConfigValidation, whereas the mobile action
            // uses the size-only validation.
            var validation = new WindowsRestoreSetupConfigValidation(fileInfoFactory, restoreSizeCalculator, hardDriveManager);

            var action = new RestoreBackupAction(backupAndRestoreStateContext, restoreProgress,
                currentRestoreSettingsPreparer, errorController, validation);
            
            // The item-list creator must be passed here, because the Windows Create overload uses
            // it to turn the request's tree nodes into the selected files.
            var factory = new RestoreSetupConfigFactory(dataMapper, restoreSetupInitializer, restoreItemListCreator);
            _restoreBackupActionExecutor = new RestoreBackupActionExecutor(logger, factory, action);
        }

        public async Task Execute(HubActionChannel channel)
        {
            RestoreWindowsBackupRequest message = channel.GetMessageData<RestoreWindowsBackupRequest>();
            await _restoreBackupActionExecutor.Execute(message, channel);
        }
    }
}
