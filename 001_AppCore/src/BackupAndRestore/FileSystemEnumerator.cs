/*
 * Lists the entries a backup takes from folders, lazily. Entries reads one folder through the safe
 * IO service, checks cancellation at each entry and keeps what the filter passes. Enumerate
 * repeats Entries over a stack of folders to reach every depth, while EnumerateFiles applies it to
 * one folder only.
 */
using Common.Adapter;
using Core.Services;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Walks the tree depth first. An entry the filter drops is not yielded, and a dropped folder
    /// is not entered.
    /// </summary>
    public class FileSystemEnumerator : IFileSystemEnumerator
    {
        private readonly ISafeIoService _safeIoService;
        private readonly IBaRFileSystemEnumerationFilter _filter;

        public FileSystemEnumerator(ISafeIoService safeIoService, IBaRFileSystemEnumerationFilter filter)
        {
            _safeIoService = safeIoService;
            _filter = filter;
        }

        public IEnumerable<IFileSystemInfo> Enumerate(string path, CancellationToken ct)
        {
            // Folders still to read, taken last-in first-out: for a root holding a/ and b/ the
            // order is a, b, then b's contents, then a's contents.
            var folders = new Stack<string>();
            folders.Push(path);
            while (folders.Count > 0)
            {
                foreach (var entry in Entries(folders.Pop(), ct))
                {
                    yield return entry;
                    // A folder is queued only after its own entry has been yielded, so a folder
                    // the filter dropped is never entered.
                    if (entry.Attributes.HasFlag(FileAttributes.Directory)) folders.Push(entry.FullName);
                }
            }
        }

        public IEnumerable<IFileSystemInfo> EnumerateFiles(string path, CancellationToken ct)
        {
            return Entries(path, ct).Where(entry => !entry.Attributes.HasFlag(FileAttributes.Directory));
        }

        private IEnumerable<IFileSystemInfo> Entries(string folder, CancellationToken ct)
        {
            foreach (var entry in _safeIoService.GetFileSystemInfoOfDir(folder))
            {
                // The check runs at each entry rather than once per folder, so a large folder
                // stops promptly. Because the method is lazy, the exception comes out of the
                // caller's loop.
                ct.ThrowIfCancellationRequested();
                if (_filter.Filter(entry)) yield return entry;
            }
        }
    }
}
