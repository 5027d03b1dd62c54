/*
 * Starts and stops a set of background services as a matching pair of calls.
 */
namespace Sync.Services
{
    public interface IBackgroundServiceManager
    {
        void StartServices();
        void StopServices();
    }
}
