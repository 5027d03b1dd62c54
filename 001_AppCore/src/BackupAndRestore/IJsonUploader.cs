namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Writes this device's backup documents to the server.
    /// </summary>
    public interface IJsonUploader
    {
        Task Upload(Files files);

        Task Upload(Backup backup);

        Task PatchFilesJson(FilesJsonPatchingData patchingData);
    }
}
