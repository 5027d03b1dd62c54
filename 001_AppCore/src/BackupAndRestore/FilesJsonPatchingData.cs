namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Bytes to write into the remote files.json at the offset.
    /// </summary>
    public class FilesJsonPatchingData
    {
        public long Offset { get; set; }

        public byte[] Data { get; set; }
    }
}
