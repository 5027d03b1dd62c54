/*
 * Decides from a member and its path whether that path is excluded.
 */
using Common.DB.Models.BaseModels;

namespace Sync.Services;

public interface IExcludedPathChecker
{
    bool PathIsExcluded(IReadonlyBaseMember member, string path);
}
