namespace Sync.InvalidLocalInfrastructureHandling;

/// <summary>
/// Finds the synced users folder that are gone from disk, so the pre-sync handling can unsubscribe them.
/// </summary>
public interface IMissingUsersfolderDetection : IMissingFolderHandlingStrategy
{
}
