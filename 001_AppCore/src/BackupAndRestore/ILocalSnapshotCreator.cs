/*
 * Builds backup items from the local disk, either from root folders or from single file paths,
 * checking a cancellation token along the way.
 */
using System.Collections.Generic;
using System.Threading;
using System.Collections.ObjectModel;

namespace App.Core.BackupAndRestore;

public interface ILocalSnapshotCreator
{
    List<BackupItem> Create(ReadOnlyCollection<string> rootPaths, CancellationToken ct);
    List<BackupItem> CreateFileBackups(ReadOnlyCollection<string> filePaths, CancellationToken ct);
}
