/*
 * Plain record for one pending member: its Luid, its local path and whether it is crypt.
 */
namespace Sync.Services
{
    public class MembersToSyncIndexEntry
    {
        public string Luid { get; set; }
        public string Path { get; set; }
        public bool IsCrypt { get; set; }
    }
}
