namespace Sync.InvalidLocalInfrastructureHandling;

/// <summary>
/// Finds the synced alias folders that are gone from disk, so the pre-sync handling can unsubscribe them.
/// </summary>
public interface IMissingAliasDetection : IMissingFolderHandlingStrategy
{
}
