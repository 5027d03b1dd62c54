using Common.DB.Models;
using System.Threading.Tasks;

namespace Sync.SyncTemplates;

/// <summary>
/// Renames or moves a member remotely.
/// </summary>
public interface IRenameMoveRemotelyStrategy
{
    /// <summary>
    /// Rename and move.
    /// All given Members parameter should not be null! 
    /// </summary>
    /// <param name="localMember">local folder</param>
    /// <param name="cloudMember">CloudMember</param>
    /// <returns><see cref="ApiMember"/>for the renamed / moved folder or null when processing failed</returns>
    Task<ApiMember> RenameMoveAsync(ApiMember apiMember, CloudMember cloudMember, LocalMember localMember, LocalMember newParent);
}
