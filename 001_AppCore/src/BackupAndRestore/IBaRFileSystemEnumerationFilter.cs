using Core.Sync;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Which entries of a backed-up folder the backup takes (true) and which it leaves out.
    /// </summary>
    public interface IBaRFileSystemEnumerationFilter : IFileSystemEnumerationFilter
    {
    }
}
