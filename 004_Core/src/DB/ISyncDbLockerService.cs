/*
 * Exposes one shared object to lock on, so callers that lock on it run one at a time.
 */
namespace Core.DB
{
    public interface ISyncDbLockerService
    {
        object Locker { get; }
    }
}
