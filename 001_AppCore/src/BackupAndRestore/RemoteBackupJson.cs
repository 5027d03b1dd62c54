/*
 * Keeps the current device's backup model in memory and mirrors each change to the remote
 * backup.json. Load must run first: every getter and setter throws NotInitializedException while
 * no model is held, and Unload drops it so the next Load downloads again. Each setter updates one
 * field and calls SaveBackup, which stamps the modification date and uploads the whole model,
 * creating the remote folders once if the upload hits a 404. File metadata is copied from the
 * files JSON component.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Downloading;
using Common.Adapter;
using Common.Exceptions;
using Common.Logging;
using Core.Services;

namespace App.Core.BackupAndRestore;

public class RemoteBackupJson : IRemoteBackupJson
{
    public const string FileName = "backup.json";
    private readonly IDateTimeFactory _dateTimeFactory;
    private readonly IModelDownloader _modelDownloader;
    private readonly IJsonUploader _jsonUploader;
    private readonly ILogger _logger;
    private readonly IRemoteFilesJson _remoteFilesJson;
    private readonly IRemoteEnd _remoteEnd;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
    private readonly IJsonConvert _jsonConvert;
    private readonly IFile _file;

    /// <summary>
    /// Null means not loaded; set by Load, cleared by Unload.
    /// </summary>
    private Backup _backup;

    public RemoteBackupJson(IRemoteFilesJson remoteFilesJson, IDateTimeFactory dateTimeFactory,
        IModelDownloader modelDownloader, IJsonUploader jsonUploader, ILogger logger, IRemoteEnd remoteEnd,
        IWebExceptionAnalyzer webExceptionAnalyzer, IJsonConvert jsonConvert, IFile file)
    {
        _remoteFilesJson = remoteFilesJson;
        _dateTimeFactory = dateTimeFactory;
        _modelDownloader = modelDownloader;
        _jsonUploader = jsonUploader;
        _logger = logger;
        _remoteEnd = remoteEnd;
        _webExceptionAnalyzer = webExceptionAnalyzer;
        _jsonConvert = jsonConvert;
        _file = file;
    }

    public async Task Load()
    {
        // An already loaded model is kept, so repeated calls download nothing.
        if (_backup == null)
        {
            try
            {
                _backup = await _modelDownloader.DownloadBackup(CancellationToken.None);
            }
            catch (RemoteFileNotFoundException)
            {
                _logger.Warn("The remote backup.json does not exist. Using default value.");
                // A missing file gives a default model held only in memory; it first reaches the
                // remote on the next save.
                _backup = new Backup();
            }

            // A download that returns null is treated as corrupt: a default model takes the
            // metadata of a freshly loaded files JSON and is saved at once. A missing files JSON
            // makes that load throw out of this method.
            if (_backup == null)
            {
                _logger.Error("Remote backup was null. Maybe the file is corrupted? Using default value.");
                _backup = new Backup();
                await _remoteFilesJson.Load(CancellationToken.None);
                await UpdateFileMetaData();
            }
        }
    }

    public void Unload()
    {
        _backup = null;
    }

    public MediaMetaData GetFilesMetaData()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.FilesMetaData;
    }

    public DateTime GetFinishDate()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.FinishDate;
    }

    public string GetId()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.Id;
    }

    public DateTime GetModificationDate()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.ModificationDate;
    }

    public string GetOsFamily()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.OsFamily;
    }

    public string GetName()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.Name;
    }

    public DateTime GetStartDate()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.StartDate;
    }

    public async Task UpdateFileMetaData()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        // Copies the metadata from the files JSON, which must already be loaded, and saves so the
        // remote backup.json matches it.
        _backup.FilesMetaData = _remoteFilesJson.GetMediaMetaData();
        await SaveBackup();
    }

    public async Task SetFinishDate(DateTime value)
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        // Each setter saves right away, so setting several fields sends one upload per field.
        _backup.FinishDate = value;
        await SaveBackup();
    }

    public async Task SetId(string value)
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        _backup.Id = value;
        await SaveBackup();
    }

    public async Task SetOsFamily(string value)
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        _backup.OsFamily = value;
        await SaveBackup();
    }

    public async Task SetName(string value)
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        _backup.Name = value;
        await SaveBackup();
    }

    public async Task SetStartDate(DateTime value)
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        _backup.StartDate = value;
        await SaveBackup();
    }

    public async Task SaveBackup()
    {
        // Unlike the getters and setters, saving with no model is a silent no-op.
        if (_backup == null)
        {
            return;
        }

        // The modification date is stamped on every save, including the retry below.
        _backup.ModificationDate = _dateTimeFactory.Now.Instance;
        try
        {
            await _jsonUploader.Upload(_backup);
        }
        catch (WebException ex) when (_webExceptionAnalyzer.IsNotFound404(ex))
        {
            // A 404 means the device's backup folders are missing; Prepare creates them and the
            // upload is tried once more, with a second failure propagating.
            await _remoteEnd.Prepare();
            await _jsonUploader.Upload(_backup);
        }
    }

    public async Task SetSchemaVersion(string value)
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        _backup.Version = value;
        await SaveBackup();
    }

    public string GetSchemaVersion()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.Version;
    }

    public async Task SetDeviceName(string dName)
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        _backup.DeviceName = dName;
        await SaveBackup();
    }

    public string GetDeviceName()
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        return _backup.DeviceName;
    }

    public void Export(string path)
    {
        if (_backup == null)
        {
            throw new NotInitializedException();
        }

        // Writes a local copy named backup.json into the given folder without touching the remote.
        _file.WriteAllText(Path.Combine(path, FileName), _jsonConvert.SerializeObject(_backup));
    }
}
