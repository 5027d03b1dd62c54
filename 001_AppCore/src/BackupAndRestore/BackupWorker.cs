/*
 * Runs one full backup pass in a fixed order: it resets errors and progress and writes the backup
 * header fields, builds the list of items to back up, executes that list, and then records the
 * finish date. The list is built from local snapshots of the configured root folders and single
 * files. These are compared with a snapshot of the remote backup, and any active uploads are
 * prepared for the result. Cancellation is checked between stages and propagates as an exception.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.ErrorHandling;
using Common.Adapter;
using Common.Logging;

namespace App.Core.BackupAndRestore;

public class BackupWorker : IBackupWorker
{
    private readonly IBackupExecutor _backupExecutor;
    private readonly IDateTimeFactory _dateTimeFactory;
    private readonly IErrorController _errorController;
    private readonly ILocalToRemoteComparer _comparer;
    private readonly ILocalSnapshotCreator _localSnapshotCreator;
    private readonly ILogger _logger;
    private readonly IRemoteBackupJson _remoteBackupJson;
    private readonly IRemoteSnapshotCreator _remoteSnapshotCreator;
    private readonly IBackupSettingsJson _settings;
    private readonly IIdentityStorage _identityStorage;
    private readonly IBackupProgress _backupProgress;
    private readonly IActiveUploadManager _activeUploadManager;
    private readonly IEnvironment _environment;

    public BackupWorker(ILogger logger, IBackupExecutor backupExecutor, ILocalToRemoteComparer comparer, IRemoteSnapshotCreator remoteSnapshotCreator, ILocalSnapshotCreator localSnapshotCreator, IBackupSettingsJson settings, IRemoteBackupJson remoteBackupJson, IDateTimeFactory dateTimeFactory, IErrorController errorController, IIdentityStorage identityStorage, IBackupProgress backupProgress, IActiveUploadManager activeUploadManager, IEnvironment environment)
    {
        _logger = logger;
        _backupExecutor = backupExecutor;
        _comparer = comparer;
        _remoteSnapshotCreator = remoteSnapshotCreator;
        _localSnapshotCreator = localSnapshotCreator;
        _settings = settings;
        _remoteBackupJson = remoteBackupJson;
        _dateTimeFactory = dateTimeFactory;
        _errorController = errorController;
        _identityStorage = identityStorage;
        _backupProgress = backupProgress;
        _activeUploadManager = activeUploadManager;
        _environment = environment;
    }

    /// <summary>
    /// Only NoBackupIdException is caught and logged; cancellation and other exceptions reach the
    /// caller. The finish date is written only when every earlier stage has completed, so an
    /// interrupted run leaves a start date with no finish date.
    /// </summary>
    public async Task Execute(CancellationToken ct)
    {
        try
        {
            await PrepareBackup();

            var finalList = await PrepareBackupList(ct);

            await ExecuteBackup(ct, finalList);

            await FinalizeBackup(ct);
        }
        catch (NoBackupIdException e)
        {
            _logger.Error("Could not execute backup.", e);
        }
    }

    private async Task ExecuteBackup(CancellationToken ct, List<BackupItem> finalList)
    {
        ct.ThrowIfCancellationRequested();

        await _backupExecutor.Execute(finalList, ct);
    }

    private async Task FinalizeBackup(CancellationToken ct)
    {
        ct.ThrowIfCancellationRequested();
        await _remoteBackupJson.SetFinishDate(_dateTimeFactory.Now.Instance);
    }
    
    private async Task PrepareBackup()
    {
        _errorController.ResetBackupErrors();
        _backupProgress.Reset();

        // These header fields are written before the item list is built, so they are set even if a
        // later stage fails.
        await _remoteBackupJson.SetStartDate(_dateTimeFactory.Now.Instance);
        await _remoteBackupJson.SetName(_settings.Name);
        await _remoteBackupJson.SetOsFamily("windows");
        await _remoteBackupJson.SetId(_identityStorage.GetBackupId());
        await _remoteBackupJson.SetDeviceName(_environment.MachineName);
        await _remoteBackupJson.SetSchemaVersion("1.0");
    }

    private async Task<List<BackupItem>> PrepareBackupList(CancellationToken ct)
    {
        List<BackupItem> localList = CreateLocalList(ct);

        var backup = await _remoteSnapshotCreator.Create(ct);
        ct.ThrowIfCancellationRequested();

        var backupList = _comparer.Compare(localList, backup, ct);

        // Called after the comparison and before execution, so it sees the final list.
        await _activeUploadManager.PrepareActiveUpload(backupList);

        return backupList;
    }

    private List<BackupItem> CreateLocalList(CancellationToken ct)
    {
        var backupRootPaths = _settings.BackupRootpaths;
        var localBackupDirItems = _localSnapshotCreator.Create(backupRootPaths, ct);
        ct.ThrowIfCancellationRequested();

        var backupFilePaths = _settings.BackupFilepaths;
        var localBackupFileItems = _localSnapshotCreator.CreateFileBackups(backupFilePaths, ct);
        ct.ThrowIfCancellationRequested();

        // Union with BackupItemComparer drops items found in both lists and keeps the directory
        // items first. For example, directory items A and B plus file items B and C give A, B, C.
        // If either list is empty, the other is returned as it is, with no comparer pass.
        if (localBackupDirItems.Any() && localBackupFileItems.Any())
        {
            return localBackupDirItems.Union(localBackupFileItems, new BackupItemComparer()).ToList();
        }

        if (!localBackupDirItems.Any())
        {
            return localBackupFileItems;
        }

        return localBackupDirItems;
    }
}
