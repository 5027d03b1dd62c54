using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Threading;
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Enumerations;
using Common.Logging;
using System;
using System.Collections.ObjectModel;

namespace App.Core.BackupAndRestore;

public interface ILocalSnapshotCreator
{
    List<BackupItem> Create(ReadOnlyCollection<string> rootPaths, CancellationToken ct);
    List<BackupItem> CreateFileBackups(ReadOnlyCollection<string> filePaths, CancellationToken ct);
}
