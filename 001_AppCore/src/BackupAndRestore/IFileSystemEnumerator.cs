using Common.Adapter;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Lists what a backup takes from a folder; entries are yielded lazily and checked against the
    /// cancellation token.
    /// </summary>
    public interface IFileSystemEnumerator
    {
        /// <summary>
        /// Every file and folder below the folder, at any depth, without the folder itself.
        /// </summary>
        IEnumerable<IFileSystemInfo> Enumerate(string path, CancellationToken ct);

        /// <summary>
        /// The files directly in the folder.
        /// </summary>
        IEnumerable<IFileSystemInfo> EnumerateFiles(string path, CancellationToken ct);
    }
}
