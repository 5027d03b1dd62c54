using System.Text;
using Common.Adapter;
using Core.API;
using Core.BackupAndRestore;
using Core.Services;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Uploads the documents whole into the device's backup folder, serialized as the patching
    /// helper expects; a patch writes its bytes into files.json at the patch's offset (not counted
    /// in the backup's upload progress).
    /// </summary>
    public class JsonUploader : IJsonUploader
    {
        private const string FilesJsonName = "files.json";

        private readonly IBackupApiService _backupApiService;
        private readonly IBackupRemotePathProvider _backupRemotePathProvider;
        private readonly IJsonConvert _jsonConvert;
        // The id of files.json, known once uploaded or looked up.
        private string _filesJsonPid;

        public JsonUploader(IBackupApiService backupApiService, IBackupRemotePathProvider backupRemotePathProvider,
            IJsonConvert jsonConvert)
        {
            _backupApiService = backupApiService;
            _backupRemotePathProvider = backupRemotePathProvider;
            _jsonConvert = jsonConvert;
        }

        public async Task Upload(Files files)
        {
            _filesJsonPid = (await Put(FilesJsonName, files)).Id;
        }

        public async Task Upload(Backup backup)
        {
            await Put(RemoteBackupJson.FileName, backup);
        }

        public async Task PatchFilesJson(FilesJsonPatchingData patchingData)
        {
            _filesJsonPid ??= (await _backupApiService.ExecuteWithAccessTokenAsync(
                new GetMetadata(string.Empty, _backupRemotePathProvider.GetFilesJsonPath()))).Id;
            await _backupApiService.ExecuteWithAccessTokenAsync(
                new BaseUploadService.PatchFileRange(_filesJsonPid, patchingData.Offset, patchingData.Data, 0));
        }

        private Task<FileResponse> Put<TDocument>(string fileName, TDocument document)
        {
            var data = Encoding.UTF8.GetBytes(_jsonConvert.SerializeObject(document));
            return _backupApiService.ExecuteWithAccessTokenAsync(
                new PutFileFromBufferByPath(_backupRemotePathProvider.GetDeviceBackupDirectoryPath(), fileName, data));
        }
    }
}
