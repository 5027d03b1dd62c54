/*
 * Creates one lock object at construction for repositories to share.
 */
namespace Core.DB
{
    public class SyncDbLockerService : ISyncDbLockerService
    {
        public object Locker { get; }

        public SyncDbLockerService()
        {
            Locker = new object();
        }
    }
}
