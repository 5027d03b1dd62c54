using Core.Services;

namespace Sync.Services
{
    /// <summary>
    /// Safe names checked against the local members of the main sync data store.
    /// </summary>
    public interface IMasterSafetyNameService : IBaseSafetyNameService
    {
    }
}
