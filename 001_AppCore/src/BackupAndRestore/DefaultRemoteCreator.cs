/*
 * Uploads a new local file to the backup remote in two phases: one create request that carries the
 * first chunk, then the rest of the content through the backup file uploader. The first chunk's
 * size comes from the current allowed request size, and its bytes are counted in both the
 * request-size service and upload progress. While the remaining content streams, the item is
 * registered with the active upload manager.
 */
using System.Threading;
using System.Threading.Tasks;
using App.Core.BackupAndRestore.Upload;
using Core.API;
using Core.BackupAndRestore;
using Core.Services;

namespace App.Core.BackupAndRestore;

public partial class DefaultRemoteCreator : IRemoteCreator
{
    private readonly IPathMapper _pathMapper;
    private readonly IBackupApiService _backupApiService;
    private readonly IActiveUploadManager _activeUploadManager;
    private readonly IBackupFileUploader _backupFileUploader;
    private readonly IWebExceptionAnalyzer _webExceptionAnalyzer;
    private readonly IFileChunker _fileChunker;
    private readonly IUploadRequestSizeService _uploadRequestSizeService;
    private readonly IBackupUploadProgress _backupUploadProgress;

    public DefaultRemoteCreator(IPathMapper pathMapper, IBackupApiService backupApiService,
        IActiveUploadManager activeUploadManager, IBackupFileUploader backupFileUploader,
        IWebExceptionAnalyzer webExceptionAnalyzer, IFileChunker fileChunker,
        IUploadRequestSizeService uploadRequestSizeService, IBackupUploadProgress backupUploadProgress)
    {
        _pathMapper = pathMapper;
        _backupApiService = backupApiService;
        _activeUploadManager = activeUploadManager;
        _backupFileUploader = backupFileUploader;
        _webExceptionAnalyzer = webExceptionAnalyzer;
        _fileChunker = fileChunker;
        _uploadRequestSizeService = uploadRequestSizeService;
        _backupUploadProgress = backupUploadProgress;
    }

    public async Task CreateFile(BackupItem item, CancellationToken ct)
    {
        var remoteParentPath = _pathMapper.LocalAbsoluteToRemoteRelative(item.LocalPath);
        // Strips the file name to get the parent folder: "/Docs/a.txt" gives "/Docs". The mapped
        // path must contain a slash, as LastIndexOf returns -1 otherwise and Remove throws.
        var lastSlashIndex = remoteParentPath.LastIndexOf('/');
        remoteParentPath = remoteParentPath.Remove(lastSlashIndex);

        var firstChunk = GetFirstChunk(item);

        var createResult = await _backupApiService.ExecuteWithAccessTokenAsync(
            new PutFileFromBufferByPath(remoteParentPath, item.Name, firstChunk));

        ReportFirstChunk(firstChunk);

        _activeUploadManager.SetActiveUpload(item);
        // Continues from createResult.Size, the size the server reports for the newly created
        // file.
        await _backupFileUploader.UploadFileContent(ct, item, createResult.Id, createResult.Size);
        // Not reached if the upload throws, so the item then stays registered as active.
        _activeUploadManager.RemoveActiveUpload();
    }

    private void ReportFirstChunk(byte[] firstChunk)
    {
        // An empty file yields an empty first chunk, so nothing is reported.
        if (firstChunk.Length == 0)
        {
            return;
        }

        _uploadRequestSizeService.UpdateUploadedBytes(firstChunk.Length);
        _backupUploadProgress.Report(firstChunk.Length);
    }

    private byte[] GetFirstChunk(BackupItem item)
    {
        var requestParams = _uploadRequestSizeService.GetAllowedUploadRequestSize();

        return _fileChunker.GetFirstChunk(item.LocalPath, requestParams.RequestSize, item.SizeInBytes);
    }
}
