namespace Core.API;

/// <summary>
/// Directory listings read through the sync session's API service.
/// </summary>
public interface ISyncDirInfoProvider : IDirInfoProvider
{
}
