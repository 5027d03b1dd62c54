/*
 * Accumulates file and byte progress against totals that are set separately. Report and
 * GetProgressItem expose the current state, and ProgressChanged carries the same progress item
 * type.
 */
using System;

namespace App.Core.BackupAndRestore
{
    public interface IRestoreProgress
    {
        event EventHandler<BackupAndRestoreProgressItem> ProgressChanged;

        void Report();

        void Reset();

        void AddFileProgress(int numberOfFiles);

        void SetTotalFiles(long totalFiles);

        void AddByteProgress(long bytes);

        void SetTotalBytes(long totalBytes);

        BackupAndRestoreProgressItem GetProgressItem();
    }
}
