using Sync.Persistence;
using Sync.SyncEngine;

namespace Sync.SyncEngine;

/// <summary>
/// Builds API side paths for local members.
/// </summary>
public interface IApiPathFactory
{
    /// <summary>
    /// Function creates an instance of IPath to enrich passed ApiMember in later stages with more information to provide a path on the api side
    /// </summary>
    /// <param name="localMemberWithRootPath"></param>
    /// <returns></returns>
    IApiPath CreateApiPath(LocalMemberWithRootPath localMemberWithRootPath);
}
