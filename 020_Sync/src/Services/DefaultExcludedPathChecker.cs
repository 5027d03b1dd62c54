/*
 * A path checker that excludes nothing: every member and path gets false.
 */
using Common.DB.Models.BaseModels;

namespace Sync.Services
{
    public class DefaultExcludedPathChecker : IExcludedPathChecker
    {
        public bool PathIsExcluded(IReadonlyBaseMember member, string path)
        {
            return false;
        }
    }
}
