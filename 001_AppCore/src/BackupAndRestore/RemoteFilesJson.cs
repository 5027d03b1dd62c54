/*
 * Holds the current backup's files list in memory and syncs it with the remote files JSON. Load
 * downloads the list, or CommitDefault replaces it with an empty default and uploads it; until one
 * of them sets it, guarded members throw NotInitializedException. Add sends only a patch for the
 * new item and advances the stored offset, Commit uploads the whole list, and RemoveWithoutUpload
 * changes memory only.
 */
using App.Core.BackupAndRestore.Downloading;
using Common.Adapter;
using Common.Exceptions;
using Common.Logging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace App.Core.BackupAndRestore;

public class RemoteFilesJson : IRemoteFilesJson
{
    private readonly IJsonUploader _jsonUploader;
    private readonly IModelDownloader _modelDownloader;
    private readonly ILogger _logger;
    private readonly IFilesJsonPatchingHelper _filesJsonPatchingHelper;
    private readonly IJsonConvert _jsonConvert;
    private readonly IFile _file;
    private Files _files;

    public RemoteFilesJson(IJsonUploader jsonUploader, IModelDownloader modelDownloader, ILogger logger,
        IFilesJsonPatchingHelper filesJsonPatchingHelper, IJsonConvert jsonConvert, IFile file)
    {
        _jsonUploader = jsonUploader;
        _modelDownloader = modelDownloader;
        _logger = logger;
        _filesJsonPatchingHelper = filesJsonPatchingHelper;
        _jsonConvert = jsonConvert;
        _file = file;
    }

    public async Task Add(BackupItem backupItem)
    {
        GuardNotInitialized();
        // Patching data is built from the list before the item is added; the offset then grows by
        // the increment derived from it.
        var patchingData = _filesJsonPatchingHelper.GetPatchingData(_files, backupItem);
        _files.Items.Add(backupItem);
        _files.IncreaseOffset(_filesJsonPatchingHelper.GetOffsetIncrement(patchingData));
        await _jsonUploader.PatchFilesJson(patchingData);
    }

    public void RemoveWithoutUpload(BackupItem backupItem)
    {
        RemoveInternal(backupItem);
    }

    private void RemoveInternal(BackupItem backupItem)
    {
        GuardNotInitialized();
        // Matches by local path; if nothing matches, Remove gets null and the list stays
        // unchanged.
        var realBackupItem = _files.Items.Find(i => i.LocalPath == backupItem.LocalPath);
        _files.Items.Remove(realBackupItem);
    }

    public ReadOnlyCollection<BackupItem> GetItems()
    {
        GuardNotInitialized();
        // The wrapper reads the live list, so later adds and removes show through it.
        return new ReadOnlyCollection<BackupItem>(_files.Items);
    }

    public async Task Load(CancellationToken cancellationToken)
    {
        try
        {
            _files = await _modelDownloader.DownloadFiles(cancellationToken);
        }
        catch (RemoteFileNotFoundException)
        {
            _logger.Warn("The remote files.json does not exist. Using default value.");
            // Rethrown after logging, so the list keeps its previous value and the caller decides
            // on a default.
            throw;
        }
    }

    public MediaMetaData GetMediaMetaData()
    {
        GuardNotInitialized();
        return _files.MediaMetaData;
    }

    public async Task Commit()
    {
        GuardNotInitialized();
        await _jsonUploader.Upload(_files);
    }

    private void GuardNotInitialized()
    {
        if (_files == null)
        {
            throw new NotInitializedException();
        }
    }

    public async Task CommitDefault()
    {
        _files = new Files();
        await Commit();
    }

    public void Export(string path)
    {
        GuardNotInitialized();
        _file.WriteAllText(Path.Combine(path, "files.json"), _jsonConvert.SerializeObject(_files));
    }

    public void InitializeFilesOffset()
    {
        // Expects a list set by Load or CommitDefault; the offset is increased by the initial
        // value, not reset to it.
        _files.IncreaseOffset(_filesJsonPatchingHelper.GetInitialOffset(_files));
    }
}
