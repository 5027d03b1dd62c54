/*
 * Read-write flag recording whether a resync has been requested.
 */
namespace Sync.SyncEngine
{
    public interface IResyncRequest
    {
        bool IsRequested { get; set; }
    }
}
