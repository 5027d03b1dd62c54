
/*
 * Executes an alias-changed request asynchronously and yields a boolean result.
 */
namespace Sync.Services.SyncWorkerService;

public interface IAliasChangedRequest
{
    Task<bool> Execute();
}
