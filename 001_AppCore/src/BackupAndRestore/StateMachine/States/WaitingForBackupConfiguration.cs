/*
 * Waits for a backup to be configured. On entering, it listens for settings changes and moves to
 * Idle once a change to HasConfiguredBackup is reported. Disabling the feature goes to Disabled,
 * and a restore request starts a restore.
 */
using Common;

namespace App.Core.BackupAndRestore.StateMachine.States;

public class WaitingForBackupConfiguration : IState
{
    private readonly IBackupSettingsJson _settings;

    public IBackupAndRestoreStateContext? Context { get; set; }

    public WaitingForBackupConfiguration(IBackupSettingsJson settings)
    {
        _settings = settings;
    }

    public void Enter()
    {
        _settings.PropertyChanged += SettingsOnPropertyChanged;
    }

    private void SettingsOnPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
    {
        // Any change notification for that property triggers the move, whatever its new value is.
        if (propertyChangedEventArgs.PropertyName == nameof(_settings.HasConfiguredBackup))
        {
            Leave(BackupAndRestoreStates.Idle);
        }
    }

    public void EnableFeature()
    {
    }

    public void DisableFeature()
    {
        Leave(BackupAndRestoreStates.Disabled);
    }

    public void RequestRestore()
    {
        Leave(BackupAndRestoreStates.RestoreRunning);
    }

    public void RequestBackup()
    {
    }

    public void Pause()
    {
    }

    public void Continue()
    {
    }

    public void Abort()
    {
    }

    private void Leave(BackupAndRestoreStates nextState)
    {
        // Unsubscribing before the transition stops this state from reacting to later settings
        // changes once it has been left.
        _settings.PropertyChanged -= SettingsOnPropertyChanged;
        Context!.GotoState(nextState);
    }
}
