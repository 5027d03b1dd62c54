using System.Threading.Tasks;

using Common.DB.Models;
using Common.Infrastructure;

namespace Sync.SyncEngine;

/// <summary>
/// Waiting to finish running actions of synchronization state machine due to asynchronously disabling.
/// </summary>
[NoIocRegistrationRequired]
public interface ISyncStateMachineAsyncDisabler
{
    /// <summary>
    /// Run asynchronously of disable state machine.
    /// </summary>
    /// <param name="machine">Instance of synchronization state machine.</param>
    /// <param name="waitTime">Timeout waiting period for taking the machine into disabled state.</param>
    /// <returns>Return TRUE if state machine is destroyed successfully.</returns>
    Task<bool> RunAsync(ISyncStateMachine machine, TimeSpan waitTime);
}
