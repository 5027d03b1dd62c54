using System.Collections.Generic;
using System.IO;
using System.Threading;
using Common.Adapter;
using Core.Services;
using Core.Sync;

namespace Sync.Services;

/// <summary>
/// Walks the tree under startPath depth first, without the start entry itself. An entry the filter
/// drops is not yielded, and a dropped folder is not entered.
/// </summary>
public class FileSystemEnumerator : IFileSystemEnumerator
{
    private readonly ISafeIoService _safeIoService;

    public FileSystemEnumerator(ISafeIoService safeIoService)
    {
        _safeIoService = safeIoService;
    }

    public IEnumerable<IFileSystemInfo> Enumerate(string startPath, IFileSystemEnumerationFilter fileSystemEnumerationFilter, CancellationToken token)
    {
        var folders = new Stack<string>();
        folders.Push(startPath);
        while (folders.Count > 0)
        {
            token.ThrowIfCancellationRequested();
            foreach (var entry in _safeIoService.GetFileSystemInfoOfDir(folders.Pop()))
            {
                token.ThrowIfCancellationRequested();
                if (!fileSystemEnumerationFilter.FilterWithWhitelist(entry)) continue;

                yield return entry;
                if (entry.Attributes.HasFlag(FileAttributes.Directory)) folders.Push(entry.FullName);
            }
        }
    }
}
