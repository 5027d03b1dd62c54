/*
 * Builds the remote API paths of the backup layout: a global backup folder read from the server,
 * one subfolder per backup id, and the JSON and data files inside it.
 * LoadGlobalBackupDirectoryPath must run first, since every other path starts with the cached
 * folder it stores. The device's own paths use the id from identity storage, while the ByBackupId
 * variants take any id passed in. For PrivateFolder "/P" and id "abc", the files folder is
 * "/P/abc/files".
 */
using System;
using System.Threading.Tasks;
using Core.API;
using Core.BackupAndRestore;

namespace App.Core.BackupAndRestore;

public class BackupRemotePathProvider : IBackupRemotePathProvider
{
    public const string FilesDirectoryName = "files";

    private readonly IIdentityStorage _identityStorage;
    private readonly IBackupApiService _backupApiService;
    private readonly IMediaTypeNameProvider _mediaTypeNameProvider;

    /// <summary>
    /// Null until LoadGlobalBackupDirectoryPath succeeds; string concatenation below then treats it
    /// as empty.
    /// </summary>
    private string _globalBackupDirectoryPath;

    public BackupRemotePathProvider(IIdentityStorage identityStorage, IBackupApiService backupApiService,
        IMediaTypeNameProvider mediaTypeNameProvider)
    {
        _identityStorage = identityStorage;
        _backupApiService = backupApiService;
        _mediaTypeNameProvider = mediaTypeNameProvider;
    }

    public string GetDeviceBackupDirectoryPath()
    {
        string backupId;
        try
        {
            backupId = _identityStorage.GetBackupId();
        }
        catch (Exception ex)
        {
            // Any failure while reading the id surfaces as NoBackupIdException, wrapping the
            // original exception.
            throw new NoBackupIdException(ex);
        }

        return GetGlobalBackupDirectoryPath() + backupId;
    }

    public string GetGlobalBackupDirectoryPath()
    {
        return _globalBackupDirectoryPath;
    }

    public string GetFilesDirectoryPath()
    {
        return GetDeviceBackupDirectoryPath() + $"/{FilesDirectoryName}";
    }

    public async Task LoadGlobalBackupDirectoryPath()
    {
        var appInfo = await _backupApiService.ExecuteWithAccessTokenAsync(new GetAppInfo());

        // A missing app info or an empty PrivateFolder means the server offers no backup area.
        if (string.IsNullOrEmpty(appInfo?.PrivateFolder))
        {
            throw new BackupFeatureNotSupportedByApiException();
        }

        // Ensures a trailing slash so an id can be appended directly, as in "/P" becoming "/P/".
        if (!appInfo.PrivateFolder.EndsWith("/"))
        {
            appInfo.PrivateFolder += "/";
        }

        _globalBackupDirectoryPath = appInfo.PrivateFolder;
    }

    public string GetMediaDirectoryPathForBackupId(string backupId, MediaType mediaType)
    {
        var mediaTypeRemoteName = _mediaTypeNameProvider.GetRemoteDirectoryName(mediaType);
        // Unlike the JSON file paths, this folder path ends with a slash.
        return $"{GetGlobalBackupDirectoryPath()}{backupId}/{mediaTypeRemoteName}/";
    }

    public string GetBackupJsonPath()
    {
        return GetDeviceBackupDirectoryPath() + $"/{RemoteBackupJson.FileName}";
    }

    public string GetBackupJsonPathByBackupId(string backupId)
    {
        return GetGlobalBackupDirectoryPath() + backupId + $"/{RemoteBackupJson.FileName}";
    }

    public string GetFilesJsonPath()
    {
        return GetDeviceBackupDirectoryPath() + "/files.json";
    }

    public string GetFilesJsonPathByBackupId(string backupId)
    {
        return GetGlobalBackupDirectoryPath() + backupId + "/files.json";
    }

    public string GetContactsJsonPathByBackupId(string backupId)
    {
        return GetGlobalBackupDirectoryPath() + backupId + "/contacts.json";
    }

    public string GetCalendarsJsonPathByBackupId(string backupId)
    {
        return GetGlobalBackupDirectoryPath() + backupId + "/calendars.json";
    }

    public string GetMediaJsonPathByBackupId(string backupId, MediaType mediaType)
    {
        var mediaName = _mediaTypeNameProvider.GetJsonName(mediaType);
        return GetGlobalBackupDirectoryPath() + backupId + $"/{mediaName}";
    }
}
