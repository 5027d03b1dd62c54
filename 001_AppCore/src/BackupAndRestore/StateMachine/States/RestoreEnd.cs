namespace App.Core.BackupAndRestore.StateMachine.States;

internal static class RestoreEnd
{
    /// <summary>
    /// After a restore: a missed backup runs at once, otherwise the machine waits in Idle, or for a
    /// backup configuration when none is set.
    /// </summary>
    public static BackupAndRestoreStates NextState(IBackupSettingsJson settings, IMissedBackupChecker missedBackupChecker) =>
        settings.HasConfiguredBackup
            ? (missedBackupChecker.BackupWasMissed() ? BackupAndRestoreStates.BackupRunning : BackupAndRestoreStates.Idle)
            : BackupAndRestoreStates.WaitingForBackupConfiguration;
}
