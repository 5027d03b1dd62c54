/*
 * Plain settable data holder for a name-conflict outcome: safety-copy flag, name, path, database
 * action and existing member.
 */
using Common.DB.Models;
using Common.Enumerations;

namespace Sync.SyncEngine
{
    public class HandleNameConflictResult
    {
        public bool IsRenameToSafetyCopy { get; set; }
        public string Name { get; set; }
        public string Path { get; set; }
        public DbAction DbAction { get; set; }
        public LocalMember ExistingMember { get; set; }
    }
}
