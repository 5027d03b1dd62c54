/*
 * Restores the IPC link to the app by closing the registered communication client and starting it
 * again on its own port. If the restart fails, a background task disables sync with a 16-second
 * limit, logs the process end and exits with code 0. A lock-guarded flag lets only one recovery
 * run at a time, and concurrent calls return at once. After a successful reconnect the flag is
 * cleared, so a later failure can recover again. After a failed reconnect it stays set, so no new
 * recovery starts while the process shuts down.
 */
using System;
using Common.Adapter;
using Common.IoC;
using Common.Logging;
using Core.IPC;
using Sync.SyncEngine;
using Sync.SyncLifetime;

namespace Sync.IPC;

public class WcfPipeRecoveryHandler : IWcfPipeRecoveryHandler
{
    private readonly IEnvironment _environment;
    private readonly object _recoveryInProgressLock = new();
    private readonly ILogger _logger;

    private readonly IAsyncSyncStateMachineControlFactory _syncStateMachineAsyncDisablerFactory;
    private readonly ISyncStateMachine _syncStateMachine;
    private readonly ISyncLifetimeWatcher _syncLifetimeWatcher;
    private readonly ITask _task;
    private bool _recoveryInProgress;

    public WcfPipeRecoveryHandler(IAsyncSyncStateMachineControlFactory syncStateMachineAsyncDisablerFactory,
        ISyncStateMachine syncStateMachine, ILogger logger, ITask task, IEnvironment environment, ISyncLifetimeWatcher syncLifetimeWatcher)
    {
        _syncStateMachineAsyncDisablerFactory = syncStateMachineAsyncDisablerFactory;
        _syncStateMachine = syncStateMachine;
        _logger = logger;
        _task = task;
        _environment = environment;
        _syncLifetimeWatcher = syncLifetimeWatcher;
    }

    public void Recover()
    {
        // The check and the set happen under one lock, so two threads cannot both see false and
        // both start recovering.
        lock (_recoveryInProgressLock)
        {
            if (_recoveryInProgress)
            {
                return;
            }

            _recoveryInProgress = true;
        }

        _logger.Info("Starting IPC reconnecting");
        // The client is closed before TryToReconnect calls Start on it.
        IoCContainer.Resolve<ISyncToAppCommunicationClient>().Close();

        if (TryToReconnect() == false)
        {
            // Run on a task so Recover returns without waiting for the disable and exit.
            _task.Run(async () =>
            {
                _logger.Error("Reconnecting failed, exiting process.");

                // RunAsync's result is only logged; the exit goes ahead whether or not sync was
                // disabled in time.
                var success = await _syncStateMachineAsyncDisablerFactory.AsyncDisabler()
                    .RunAsync(_syncStateMachine, TimeSpan.FromSeconds(16));

                if (success == false)
                {
                    _logger.Warn("Failed to disable sync before exiting.");
                }

                _syncLifetimeWatcher.LogProcessEnded();

                _environment.Exit(0);
            });
        }
        else
        {
            lock (_recoveryInProgressLock)
            {
                _recoveryInProgress = false;
            }
        }
    }

    /// <summary>
    /// Any exception from resolving or starting the client is swallowed and reported as false,
    /// without being logged.
    /// </summary>
    private static bool TryToReconnect()
    {
        try
        {
            var communicationClient = IoCContainer.Resolve<ISyncToAppCommunicationClient>();
            communicationClient.Start(communicationClient.CommunicationPort);
            return true;
        }
        catch
        {
            return false;
        }
    }
}
