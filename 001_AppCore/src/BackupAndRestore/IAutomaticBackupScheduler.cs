/*
 * Declares start, stop and lifecycle calls for a scheduler that raises ScheduledBackupRequested.
 */
using System;

namespace App.Core.BackupAndRestore
{
    public interface IAutomaticBackupScheduler
    {
        event EventHandler ScheduledBackupRequested;

        void Restart();
        void Initialize();
        void Uninitialize();
        void Start();
        void Stop();
    }
}
