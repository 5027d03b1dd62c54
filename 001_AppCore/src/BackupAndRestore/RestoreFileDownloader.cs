/*
 * Downloads one restore item into a ".partial" file in the cache folder, named after the item's
 * Guid, resuming one an earlier run left unfinished. An empty Guid means start fresh under a new
 * name; otherwise the partial file's current length becomes the start offset. Returns the partial
 * file's path.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Adapter;

namespace App.Core.BackupAndRestore;

public class RestoreFileDownloader : IRestoreFileDownloader
{
    private readonly IFile _file;
    private readonly IFileInfoFactory _fileInfoFactory;
    private readonly IGuid _guid;
    private readonly IRestoreDownloadService _restoreDownloadService;

    public RestoreFileDownloader(IFile file, IRestoreDownloadService restoreDownloadService, IGuid guid,
        IFileInfoFactory fileInfoFactory)
    {
        _file = file;
        _fileInfoFactory = fileInfoFactory;
        _guid = guid;
        _restoreDownloadService = restoreDownloadService;
    }

    public async Task<string> DownloadFile(CancellationToken ct, RestoreItem restoreItem, string cacheFolderPath)
    {
        long offset = 0;

        var guid = restoreItem.Guid;
        string targetFilePath;
        if (DownloadWasInProgress(guid))
        {
            //If the app was closed in the middle of a download, we try to continue with an existing partial file
            targetFilePath = Path.Combine(cacheFolderPath, $"{guid}.partial");
            var fileInfo = _fileInfoFactory.NewFileInfo(targetFilePath);
            if (fileInfo.Exists)
            {
                // For example, a 4096-byte partial file makes the download resume at offset 4096;
                // a missing file starts at 0.
                offset = fileInfo.Length;
            }
        }
        else
        {
            guid = _guid.NewGuid().ToString();
            targetFilePath = Path.Combine(cacheFolderPath, $"{guid}.partial");
            // Stored on the item before downloading so an interrupted run can find the partial
            // file again.
            restoreItem.Guid = guid;
            // Creates an empty file and closes the handle at once.
            _file.Create(targetFilePath).Dispose();
        }

        await _restoreDownloadService.DownloadFileContentByPath(ct, targetFilePath, restoreItem.ApiPath, offset,
            restoreItem.SizeInBytes);
        return targetFilePath;
    }

    private static bool DownloadWasInProgress(string guid)
    {
        return !string.IsNullOrEmpty(guid);
    }
}
