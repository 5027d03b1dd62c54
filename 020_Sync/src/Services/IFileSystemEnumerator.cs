/*
 * Yields IFileSystemInfo items under startPath as an IEnumerable, filtered by an
 * IFileSystemEnumerationFilter, and accepts a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using Common.Adapter;
using Core.Sync;

namespace Sync.Services;

// ReSharper disable once InconsistentNaming
public interface IFileSystemEnumerator
{
    IEnumerable<IFileSystemInfo> Enumerate(string startPath, IFileSystemEnumerationFilter fileSystemEnumerationFilter, CancellationToken token);
}
