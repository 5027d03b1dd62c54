/*
 * Initializes the members-to-sync handler with one call that takes no arguments.
 */
namespace Sync.Services;

public interface IMembersToSyncHandlerInitializer
{
    void InitializeMembersToSyncHandler();
}
