/*
 * Starts a manual backup. It resets the backup progress, then asks the backup-and-restore state
 * context to begin a backup. The message data is not read.
 */
using System.Threading.Tasks;
using App.Core.BackupAndRestore;
using App.Core.BackupAndRestore.StateMachine;
using App.Core.HubCommunication.SignalRBoilerplate;

namespace App.Core.HubCommunication.Backup
{
    public class StartManualBackupRequestAction : IHubAction
    {
        private readonly IBackupAndRestoreStateContext _backupAndRestoreStateContext;
        private readonly IBackupProgress _backupProgress;

        public StartManualBackupRequestAction(IBackupAndRestoreStateContext backupAndRestoreStateContext, IBackupProgress backupProgress)
        {
            _backupAndRestoreStateContext = backupAndRestoreStateContext;
            _backupProgress = backupProgress;
        }

        public async Task Execute(HubActionChannel channel)
        {
            // The reset comes before the request, so whatever the request triggers begins from
            // reset progress. Execute has no await and completes synchronously.
            _backupProgress.Reset();
            _backupAndRestoreStateContext.RequestBackup();
        }
    }
}
