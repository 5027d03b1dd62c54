/*
 * Declares a collection of file system entries that Collect fills, Enumerate reads and Clear
 * empties.
 */
using System.Collections.Generic;
using Common.Adapter;

namespace Sync.Crypt;

public interface IPresyncContainerIniCollector
{
    IReadOnlyCollection<IFileSystemInfo> Enumerate { get; }
    void Collect(IFileSystemInfo ini);
    void Clear();
}
