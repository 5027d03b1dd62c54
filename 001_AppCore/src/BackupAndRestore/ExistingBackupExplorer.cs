/*
 * Finds the backups that exist on the remote for the current user. It lists the members of the
 * global backup folder, treats each member's name as a backup id, downloads that backup's model,
 * and keeps it only if its version string parses and its start date is set. A user without backup
 * enabled gets an empty list with no remote call, and a failure listing the folder is logged and
 * also yields an empty list. Per-member failures are logged and skip that member, while
 * cancellation is checked before each member and propagates.
 */
using Core.BackupAndRestore;
using App.Core.BackupAndRestore.Downloading;
using Common.Extensions;
using Common.Logging;
using Common.UserManagement;
using Core.API;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public class ExistingBackupExplorer : IExistingBackupExplorer
{
    private readonly IBackupRemotePathProvider _backupRemotePathProvider;
    private readonly IBackupDirInfoProvider _dirInfoProvider;
    private readonly IModelDownloader _modelDownloader;
    private readonly IBackupFolderBlacklist _backupFolderBlacklist;
    private readonly ILogger _logger;
    private readonly IUserCache _userCache;

    public ExistingBackupExplorer(IBackupRemotePathProvider backupRemotePathProvider,
        IBackupDirInfoProvider dirInfoProvider, IModelDownloader modelDownloader,
        IBackupFolderBlacklist backupFolderBlacklist, ILogger logger, IUserCache userCache)
    {
        _backupRemotePathProvider = backupRemotePathProvider;
        _dirInfoProvider = dirInfoProvider;
        _modelDownloader = modelDownloader;
        _backupFolderBlacklist = backupFolderBlacklist;
        _logger = logger;
        _userCache = userCache;
    }

    public async Task<IList<Backup>> GetExistingBackups(CancellationToken token)
    {
        token.ThrowIfCancellationRequested();

        var existingBackups = new List<Backup>();

        if (!BackupEnabled())
        {
            return existingBackups;
        }

        var memberList = await TryGetBackupFolderMembers();
        foreach (var member in memberList)
        {
            token.ThrowIfCancellationRequested();
            var backup = await TryGetValidBackup(member, token);
            existingBackups.AddIfNotNull(backup);
        }

        return existingBackups;
    }

    private bool IsMemberBlacklisted(DirMember member)
    {
        return _backupFolderBlacklist.Contains(member.Name);
    }

    private static bool HasBeenExecutedBefore(Backup backup)
    {
        // DateTime.MinValue is the default for an unset start date, so such backups count as never
        // run and are left out.
        return backup.StartDate != DateTime.MinValue;
    }

    private async Task<DirMember[]> TryGetBackupFolderMembers()
    {
        try
        {
            var backupFolderPath = _backupRemotePathProvider.GetGlobalBackupDirectoryPath();
            // A folder with no members gives an empty array instead of null.
            var dirMembers = (await _dirInfoProvider.GetDirInfoByPath(backupFolderPath, loadMembers: true)).Members ?? [];
            return dirMembers;
        }
        catch (Exception e)
        {
            _logger.Warn("Error while loading Backup Directories. Path: " + _backupRemotePathProvider.GetGlobalBackupDirectoryPath(), e);
            return [];
        }
    }

    private async Task<Backup> TryGetValidBackup(DirMember member, CancellationToken token)
    {
        // Blacklisted names such as ".trash" are skipped without any download.
        if (IsMemberBlacklisted(member)) return null;

        try
        {
            var backup = await _modelDownloader.DownloadBackupById(token, member.Name);
            ValidateSchemaVersion(backup);

            return HasBeenExecutedBefore(backup) ? backup : null;
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so the caller stops, instead of the member being logged and
            // skipped.
            throw;
        }
        catch (Common.Exceptions.RemoteFileNotFoundException)
        {
            _logger.Warn($"Could not find remoteBackup.json for backup with id '{member.Name}'.");
            return null;
        }
        catch (Exception ex)
        {
            _logger.Error($"Error while downloading remoteBackup.json for backup with id '{member.Name}'.", ex);
            return null;
        }
    }

    private static void ValidateSchemaVersion(Backup backup)
    {
        // Parses the version only so that an unparseable or null value throws; the catch below
        // then drops the backup. A null backup ends there too, since its version reads as null.
        _ = new Version(backup?.Version);
    }
    private bool BackupEnabled()
    {
        var user = _userCache.GetCurrentUser();
        return user.HasBackupEnabled;
    }
}
