/*
 * Exposes a read-only list of enumeration filter rules for the sync folder.
 */
using Sync.Synchronization;

namespace Sync.Services;

public interface ISyncFolderEnumerationFilterConfig
{
    IReadOnlyList<ISyncFolderEnumerationFilterRule> Rules { get; }
}
