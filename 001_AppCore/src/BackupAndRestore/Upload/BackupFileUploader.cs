using Core.Services;

namespace App.Core.BackupAndRestore.Upload
{
    /// <summary>
    /// Uploads a file's content from the offset on, chunk after chunk at the allowed request size,
    /// into the remote file with the given id.
    /// </summary>
    public class BackupFileUploader : IBackupFileUploader
    {
        private readonly IFileChunker _fileChunker;
        private readonly IUploadRequestSizeService _uploadRequestSizeService;
        private readonly IBackupUploadService _backupUploadService;

        public BackupFileUploader(IFileChunker fileChunker, IUploadRequestSizeService uploadRequestSizeService, IBackupUploadService backupUploadService)
        {
            _fileChunker = fileChunker;
            _uploadRequestSizeService = uploadRequestSizeService;
            _backupUploadService = backupUploadService;
        }

        public async Task UploadFileContent(CancellationToken ct, BackupItem item, string pid, long offset = 0)
        {
            var chunkSize = _uploadRequestSizeService.GetAllowedUploadRequestSize().RequestSize;
            var position = offset;
            foreach (var chunk in _fileChunker.GetFileChunks(item.LocalPath, position, chunkSize, item.SizeInBytes))
            {
                ct.ThrowIfCancellationRequested();
                await _backupUploadService.UploadRange(ct, pid, position, chunk);
                position += chunk.Length;
            }
        }
    }
}
