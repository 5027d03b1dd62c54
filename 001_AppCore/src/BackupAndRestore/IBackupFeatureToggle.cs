namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Switches backup and restore on for a signed-in session and off at its end.
    /// </summary>
    public interface IBackupFeatureToggle
    {
        void Activate();

        void Deactivate();
    }
}
