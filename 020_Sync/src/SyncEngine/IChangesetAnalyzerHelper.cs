/*
 * Adjusts parent information of modify entries in a given changeset list.
 */
using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine;

public interface IChangesetAnalyzerHelper
{
    void AdjustParentsOfModifyEntries(List<ChangeSetEntry> changeSetList);
}
