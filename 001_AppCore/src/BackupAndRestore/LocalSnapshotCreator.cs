/*
 * Builds a flat list of BackupItem entries for local files and folders under a set of root paths.
 * Create and CreateFileBackups differ only in the enumeration delegate they hand to
 * GetFilesystemEntries. For each existing root, the enumerated entries are converted first, then
 * the root itself, then every ancestor up to the top of the path, and an ancestor is skipped if
 * List.Contains already finds it. Files get a size and a fingerprint. Most failures are reported
 * to the error controller and produce an item flagged HasLocalErrors, so one bad entry does not
 * abort the snapshot. A file that has disappeared is dropped from the list.
 */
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

namespace App.Core.BackupAndRestore;

using System;
using System.Collections.ObjectModel;

public class LocalSnapshotCreator : ILocalSnapshotCreator
{
    private readonly ILogger _logger;
    private readonly IFileSystemEnumerator _fileSystemEnumerator;
    private readonly IDirectoryInfoFactory _directoryInfoFactory;
    private readonly IFingerprintCalculator _fingerprintCalculator;
    private readonly IErrorController _errorController;

    public LocalSnapshotCreator(ILogger logger, IFileSystemEnumerator fileSystemEnumerator,
        IDirectoryInfoFactory directoryInfoFactory, IFingerprintCalculator fingerprintCalculator,
        IErrorController errorController)
    {
        _logger = logger;
        _fileSystemEnumerator = fileSystemEnumerator;
        _directoryInfoFactory = directoryInfoFactory;
        _fingerprintCalculator = fingerprintCalculator;
        _errorController = errorController;
    }

    /// <summary>
    /// Passes the enumerator's Enumerate method as the delegate; everything after enumeration is
    /// shared with CreateFileBackups.
    /// </summary>
    public List<BackupItem> Create(ReadOnlyCollection<string> rootPaths, CancellationToken ct)
    {
        return GetFilesystemEntries(rootPaths, ct, _fileSystemEnumerator.Enumerate);
    }

    /// <summary>
    /// Creates a snapshot of files for backup purposes
    /// </summary>
    public List<BackupItem> CreateFileBackups(ReadOnlyCollection<string> filePaths, CancellationToken ct)
    {
        // Same path as Create but with EnumerateFiles as the delegate; the root and its ancestors
        // are still added through CreateBackupItem on their directory info.
        return GetFilesystemEntries(filePaths, ct, _fileSystemEnumerator.EnumerateFiles);
    }

    /// <summary>
    /// Enumerate the specified <paramref name="paths"/> which can be files or folders.<br></br>
    /// In case of a folder, all encapsulated files and folders are appended.
    /// </summary>
    /// <param name="func">The enumerator action.</param>
    private List<BackupItem> GetFilesystemEntries(ReadOnlyCollection<string> paths, CancellationToken ct,
        Func<string, CancellationToken, IEnumerable<IFileSystemInfo>> func)
    {
        var snapshot = new List<BackupItem>();
        foreach (string path in paths)
        {
            // Cancellation is checked once per root before any disk access; the delegate also
            // receives the token for checks during long enumerations.
            ct.ThrowIfCancellationRequested();
            
            var rootDirectoryInfo = _directoryInfoFactory.NewDirectoryInfo(path);
            // Any path whose directory info reports it does not exist is skipped silently, with no
            // error recorded.
            if (!rootDirectoryInfo.Exists)
            {
                continue;
            }

            var fileSystemInfos = func(path, ct);
            // CreateBackupItem returns null for files that vanished between enumeration and
            // reading, so those are filtered out here.
            snapshot.AddRange(fileSystemInfos.Select(CreateBackupItem)
                .Where(i => i != null).ToList());
            // The root is added after its contents and is not null-checked, because only the file
            // branch of CreateBackupItem returns null.
            snapshot.Add(CreateBackupItem(rootDirectoryInfo));
            AddParents(rootDirectoryInfo, snapshot);
        }

        return snapshot;
    }

    /// <summary>
    /// Recurses before adding, so ancestors are added from the top down: for a root C:\a\b, "C:\"
    /// is added before "C:\a". The Contains check keeps ancestors shared by several roots from
    /// being added twice, as far as BackupItem equality recognizes them.
    /// </summary>
    private void AddParents(IDirectoryInfo directoryInfo, List<BackupItem> snapshot)
    {
        var parent = directoryInfo.Parent;
        if (parent is null)
        {
            return;
        }

        AddParents(parent, snapshot);

        var backupItem = CreateBackupItem(parent);
        if (!snapshot.Contains(backupItem))
        {
            snapshot.Add(backupItem);
        }
    }

    /// <summary>
    /// Starts every item as a Directory and switches it to File only after both size and
    /// fingerprint were read successfully. Returns null only when a file is not found.
    /// </summary>
    private BackupItem CreateBackupItem(IFileSystemInfo fileSystemInfo)
    {
        string fullPath;
        var backupItem = new BackupItem();
        try
        {
            // Reading FullName can itself throw, and in that case the path must be recovered
            // another way (see GetFullPath).
            fullPath = fileSystemInfo.FullName;
        }
        catch (PathTooLongException)
        {
            return ProcessFullNameError(fileSystemInfo, OperationExecutionError.PathTooLong);
        }
        catch (SecurityException)
        {
            return ProcessFullNameError(fileSystemInfo, OperationExecutionError.AccessDenied);
        }

        backupItem.LocalPath = fullPath;
        backupItem.Name = fileSystemInfo.Name;
        backupItem.FileSystemType = FileSystemType.Directory;

        if (fileSystemInfo is IFileInfo file)
        {
            // The catch order matters: FileNotFoundException and PathTooLongException derive from
            // IOException, so moving the IOException clause above them would report those cases as
            // a locked file.
            try
            {
                backupItem.SizeInBytes = file.Length;
                backupItem.Fingerprint = _fingerprintCalculator.Calculate(file.FullName);
            }
            catch (FileNotFoundException)
            {
                return null;
            }
            catch (PathTooLongException)
            {
                _errorController.AddBackupError(OperationExecutionError.PathTooLong, file.FullName);
                return CreateErrorBackupItem(file.FullName, file.Name);
            }
            catch (UnauthorizedAccessException)
            {
                _errorController.AddBackupError(OperationExecutionError.AccessDenied, file.FullName);
                return CreateErrorBackupItem(file.FullName, file.Name);
            }
            catch (IOException)
            {
                _errorController.AddBackupError(OperationExecutionError.FileIsLocked, file.FullName);
                return CreateErrorBackupItem(file.FullName, file.Name);
            }
            catch (Exception ex)
            {
                _errorController.AddBackupError(OperationExecutionError.Unknown, file.FullName);
                // Attaches the path to the exception before logging. Only this unexpected case is
                // logged; the others are recorded only with the error controller.
                ex.Data.Add("LocalFilePath", file.FullName);
                _logger.Error("Could not calculate fingerprint", ex);
                return CreateErrorBackupItem(file.FullName, file.Name);
            }

            backupItem.FileSystemType = FileSystemType.File;
        }

        return backupItem;
    }

    /// <summary>
    /// Error items carry only path and name; size, fingerprint and FileSystemType keep their
    /// defaults.
    /// </summary>
    private static BackupItem CreateErrorBackupItem(string localPath, string name)
    {
        var backupItem = new BackupItem();
        backupItem.LocalPath = localPath;
        backupItem.Name = name;
        backupItem.HasLocalErrors = true;
        return backupItem;
    }

    /// <summary>
    /// Used when FullName throws: the path is read through reflection, recorded as a backup error
    /// and placed in a flagged error item.
    /// </summary>
    private BackupItem ProcessFullNameError(IFileSystemInfo fileSystemInfo,
        OperationExecutionError operationExecutionError)
    {
        var fullName = GetFullPath(fileSystemInfo);
        _errorController.AddBackupError(operationExecutionError, fullName);
        return CreateErrorBackupItem(fullName, fileSystemInfo.Name);
    }

    /// <summary>
    /// Reads the non-public FullPath field of System.IO.FileSystemInfo from the underlying
    /// implementation object. The null-conditional chain yields null if that field is not found or
    /// holds null.
    /// </summary>
    private string GetFullPath(IFileSystemInfo fileSystemInfo)
    {
        return typeof(FileSystemInfo)
            ?.GetField("FullPath",
                BindingFlags.Instance |
                BindingFlags.NonPublic)
            ?.GetValue(fileSystemInfo.ToImplementation())
            ?.ToString();
    }
}
