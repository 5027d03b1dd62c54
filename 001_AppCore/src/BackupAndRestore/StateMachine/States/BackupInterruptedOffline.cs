using Core.Services;

namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// A backup lost its connection; it runs again once the connection is back, resuming an unfinished
/// upload. Aborting ends it, and a requested restore takes over.
/// </summary>
public class BackupInterruptedOffline(IInternetConnectionTester internetConnectionTester, IBackupSettingsJson settings)
    : OfflineState(internetConnectionTester, BackupAndRestoreStates.BackupRunning)
{
    public override void RequestRestore()
    {
        Leave(BackupAndRestoreStates.RestoreRunning);
    }

    public override void Abort()
    {
        Leave(settings.HasConfiguredBackup
            ? BackupAndRestoreStates.Idle
            : BackupAndRestoreStates.WaitingForBackupConfiguration);
    }
}
