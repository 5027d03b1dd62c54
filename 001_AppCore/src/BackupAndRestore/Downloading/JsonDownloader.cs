/*
 * Fetches the raw JSON text of backup pieces from remote storage. Each method asks
 * IBackupRemotePathProvider for a path and passes it to IStringDownloader, returning that download
 * task unchanged. Methods without a backup id use the provider's default paths, the others build
 * the path from the given id, and the media method also passes a MediaType. Nothing is parsed,
 * cached or caught here, so a missing file surfaces as whatever the string downloader throws.
 */
namespace App.Core.BackupAndRestore.Downloading;

public class JsonDownloader : IJsonDownloader
{
    private readonly IBackupRemotePathProvider _backupRemotePathProvider;
    private readonly IStringDownloader _stringDownloader;

    public JsonDownloader(IBackupRemotePathProvider backupRemotePathProvider, IStringDownloader stringDownloader)
    {
        _backupRemotePathProvider = backupRemotePathProvider;
        _stringDownloader = stringDownloader;
    }

    /// <summary>
    /// Not async: a path-provider exception is thrown at call time, while download failures appear
    /// only when the caller awaits the returned task.
    /// </summary>
    public Task<string> DownloadBackupJson(CancellationToken cancellationToken)
    {
        string remotePath = _backupRemotePathProvider.GetBackupJsonPath();
        return _stringDownloader.DownloadByPath(cancellationToken, remotePath);
    }

    /// <summary>
    /// Same as DownloadBackupJson, except that the path comes from the given backup id.
    /// </summary>
    public Task<string> DownloadBackupJsonByBackupId(CancellationToken cancellationToken, string backupId)
    {
        string remotePath = _backupRemotePathProvider.GetBackupJsonPathByBackupId(backupId);
        return _stringDownloader.DownloadByPath(cancellationToken, remotePath);
    }

    public Task<string> DownloadFilesJson(CancellationToken cancellationToken)
    {
        string remotePath = _backupRemotePathProvider.GetFilesJsonPath();
        return _stringDownloader.DownloadByPath(cancellationToken, remotePath);
    }

    public Task<string> DownloadFilesJsonByBackupId(CancellationToken cancellationToken, string backupId)
    {
        string remotePath = _backupRemotePathProvider.GetFilesJsonPathByBackupId(backupId);
        return _stringDownloader.DownloadByPath(cancellationToken, remotePath);
    }

    /// <summary>
    /// Contacts and calendars have only id-based paths, unlike backup and files, which also have a
    /// default path.
    /// </summary>
    public Task<string> DownloadContactsJson(CancellationToken cancellationToken, string backupId)
    {
        string remotePath = _backupRemotePathProvider.GetContactsJsonPathByBackupId(backupId);
        return _stringDownloader.DownloadByPath(cancellationToken, remotePath);
    }

    public Task<string> DownloadCalendarsJson(CancellationToken cancellationToken, string backupId)
    {
        string remotePath = _backupRemotePathProvider.GetCalendarsJsonPathByBackupId(backupId);
        return _stringDownloader.DownloadByPath(cancellationToken, remotePath);
    }

    /// <summary>
    /// The path depends on both the backup id and the media type, so each type is fetched
    /// separately.
    /// </summary>
    public Task<string> DownloadMediaJsonByBackupId(
        CancellationToken cancellationToken,
        string backupId,
        MediaType mediaType)
    {
        string remotePath = _backupRemotePathProvider.GetMediaJsonPathByBackupId(backupId, mediaType);
        return _stringDownloader.DownloadByPath(cancellationToken, remotePath);
    }
}
