using Common;
using Common.Infrastructure;
using briviTec.Sdk;
using UICommon.Services;

namespace Sync.Synchronization
{
    /// <summary>
    /// Answers questions about a path that exclusion rules use.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface IExclusionPathAnalyzer
    {
        bool IsRootChild(string path);
        bool IsOtherUserAccount(string path);
    }
}
