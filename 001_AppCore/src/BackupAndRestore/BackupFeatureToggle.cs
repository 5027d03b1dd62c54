using App.Core.BackupAndRestore.StateMachine;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Drives the backup-and-restore state machine: the machine starts in Disabled, which Activate
    /// leaves by enabling the feature, and Deactivate returns to.
    /// </summary>
    public class BackupFeatureToggle : IBackupFeatureToggle
    {
        private readonly IBackupAndRestoreStateContext _context;

        public BackupFeatureToggle(IBackupAndRestoreStateContext context)
        {
            _context = context;
        }

        public void Activate()
        {
            // Disabled is also the state before the first Initialize, which has no state object yet.
            if (_context.State == BackupAndRestoreStates.Disabled)
            {
                _context.Initialize();
            }

            _context.EnableFeature();
        }

        public void Deactivate()
        {
            if (_context.State == BackupAndRestoreStates.Disabled) return;

            _context.DisableFeature();
        }
    }
}
