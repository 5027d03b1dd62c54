/*
 * Two path predicates: whether a path is a root child or belongs to another user account.
 */
using Common;
using Common.Infrastructure;

namespace Sync.Synchronization
{
    [NoIocRegistrationRequired]
    public interface IExclusionPathAnalyzer
    {
        bool IsRootChild(string path);
        bool IsOtherUserAccount(string path);
    }
}
