/*
 * Returns a list of FileSystemEntry items starting at startPath, given a separate downloadsPath
 * and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using Core.Models;

namespace Sync.Services;

public interface IFileSystemEnumerationService
{
    public List<FileSystemEntry> Snapshot(string startPath, string downloadsPath, CancellationToken token);
}
