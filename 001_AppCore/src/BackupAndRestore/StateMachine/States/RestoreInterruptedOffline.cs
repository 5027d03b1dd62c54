using Core.Services;

namespace App.Core.BackupAndRestore.StateMachine.States;

/// <summary>
/// A restore lost its connection; it runs again once the connection is back. Aborting or disabling
/// ends it as RestoreRunning would: the restore worker cleans up first.
/// </summary>
public class RestoreInterruptedOffline(IInternetConnectionTester internetConnectionTester, IRestoreWorker restoreWorker, IBackupSettingsJson settings, IMissedBackupChecker missedBackupChecker)
    : OfflineState(internetConnectionTester, BackupAndRestoreStates.RestoreRunning)
{
    public override void DisableFeature()
    {
        restoreWorker.Cleanup();
        Leave(BackupAndRestoreStates.Disabled);
    }

    public override void Abort()
    {
        restoreWorker.Cleanup();
        Leave(RestoreEnd.NextState(settings, missedBackupChecker));
    }
}
