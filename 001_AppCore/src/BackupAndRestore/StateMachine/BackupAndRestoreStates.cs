/*
 * States of the backup and restore feature: setup, idle, a running backup or restore,
 * initialization errors, and interruptions caused by going offline or by the user.
 */
namespace App.Core.BackupAndRestore.StateMachine
{
    public enum BackupAndRestoreStates
    {
        Disabled,
        WaitingForBackupConfiguration,
        Idle,
        BackupRunning,
        InitializationErrorUnknown,
        InitializationErrorOffline,
        RestoreRunning,
        BackupInterruptedOffline,
        RestoreInterruptedOffline,
        RestoreInterruptedByUser,
        FeatureInitializing, 
    }
}
