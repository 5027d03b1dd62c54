using Common.Adapter;
using System;
using System.ComponentModel;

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
