/*
 * Declares a single IsAlreadyRunning check that returns a bool.
 */
namespace Sync.Infrastructure;

public interface ISyncProgramMutex
{
    bool IsAlreadyRunning();
}
