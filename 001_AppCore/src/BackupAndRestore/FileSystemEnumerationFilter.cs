using Common.Adapter;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Leaves out links (reparse points: symbolic links, junctions): what they point to is backed
    /// up where it stands, and following them could walk in circles. There is no whitelist.
    /// </summary>
    public class FileSystemEnumerationFilter : IBaRFileSystemEnumerationFilter
    {
        public bool Filter(IFileSystemInfo fileSystemInfo)
        {
            return !fileSystemInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }

        public bool FilterWithWhitelist(IFileSystemInfo fileSystemInfo) => Filter(fileSystemInfo);
    }
}
