/*
 * Registers and unregisters the state machine's event handlers as a pair.
 */
namespace Sync.SyncEngine
{
    public interface ISyncStateMachineEventManager
    {
        void RegisterEvents();
        void UnregisterEvents();
    }
}
