namespace Sync.InvalidLocalInfrastructureHandling;

/// <summary>
/// Finds the synced shared (team) folders that are gone from disk, so the pre-sync handling can unsubscribe them.
/// </summary>
public interface IMissingTeamfolderDetection : IMissingFolderHandlingStrategy
{
}
