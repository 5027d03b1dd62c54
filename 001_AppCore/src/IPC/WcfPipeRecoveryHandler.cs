/*
 * Restarts the IPC connection with at most one attempt running at a time. A caller claims a shared
 * in-progress flag under a lock and skips if the session is initializing or logging out. Otherwise
 * it closes the communicator and uninitializes and reinitializes the session through the task
 * runner, then releases the flag.
 */
using Core.IPC;
using Common.Adapter;
using Common.IoC;
using Common.Logging;
using App.Core.Services;

namespace App.Core.IPC;

public class WcfPipeRecoveryHandler : IWcfPipeRecoveryHandler
{
    private readonly ITask _task;
    private readonly ILogger _logger;
    /// <summary>
    /// Only read or written under _recoveryInProgressLock, so two concurrent callers cannot both
    /// claim a recovery.
    /// </summary>
    private bool _recoveryInProgress;
    private readonly object _recoveryInProgressLock = new();

    public WcfPipeRecoveryHandler(ITask task, ILogger logger)
    {
        _task = task;
        _logger = logger;
    }

    public void Recover()
    {
        _logger.Info("recover ipc connection started", null);

        lock (_recoveryInProgressLock)
        {
            if (_recoveryInProgress)
            {
                _logger.Info("recover ipc connection already in progress", null);
                return;
            }
            _recoveryInProgress = true;
        }

        var session = IoCContainer.Resolve<ISession>();
        // The flag is already claimed here, so this exit must clear it, or every later call would
        // be skipped.
        if (session.IsInitializing || session.LogoutInProgress)
        {
            lock (_recoveryInProgressLock)
            {
                _recoveryInProgress = false;
            }

            _logger.Info($"abort recover ipc connection because session initializing: {session.IsInitializing}, logout: {session.LogoutInProgress}", null);
            return;
        }

        _task.Run(() =>
        {
            try
            {
                IoCContainer.Resolve<IAppToSyncCommunicator>().Close();
                session.Uninitialize(false);
                session.Initialize();
            }
            finally
            {
                // Runs even when closing or reinitializing throws, so a failed attempt still lets
                // the next call retry.
                lock (_recoveryInProgressLock)
                {
                    _recoveryInProgress = false;
                }

                _logger.Info("recover ipc connection completed", null);
            }
        });
    }
}
