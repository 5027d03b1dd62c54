/*
 * Parameterless exclusion test: each rule must already hold the data it judges.
 */
using Common;
using Common.Infrastructure;

namespace Sync.Synchronization
{
    [NoIocRegistrationRequired]
    public interface IPathExclusionRule
    {
        bool IsExcluded();
    }
}
