/*
 * Wraps a list of change-set entries so callers can enumerate it, remove single entries and
 * reorder it by path length. Dispose hands the list to the ClearCompletely extension.
 */
using System.Collections;
using Common.Extensions;
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public class ChangeSetAnalysisResult : IEnumerable<ChangeSetEntry>, IDisposable
{
    private readonly List<ChangeSetEntry> _changeSetEntries;

    public ChangeSetAnalysisResult(List<ChangeSetEntry> changeSetEntries)
    {
        _changeSetEntries = changeSetEntries;
    }

    public void Dispose()
    {
        _changeSetEntries.ClearCompletely();
        GC.SuppressFinalize(this);
    }

    public IEnumerator<ChangeSetEntry> GetEnumerator()
    {
        return _changeSetEntries.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Remove(ChangeSetEntry changeSetEntry)
    {
        _changeSetEntries.Remove(changeSetEntry);
    }
    
    public void SortByPathLength()
    {
        // Sorts ascending by path length by subtracting lengths, so a folder's path comes before
        // the longer paths beneath it; List.Sort is unstable, so entries of equal length may swap
        // places.
        _changeSetEntries.Sort((first, second) => first.FileSystemEntry.Path.Length - second.FileSystemEntry.Path.Length);
    }
}
