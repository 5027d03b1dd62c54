/*
 * Starts the periodic updater when the internet is reachable and ties it to power events: it stops
 * on suspend and starts again on resume. The debug variant does nothing.
 */
using Common.Adapter;
using Common.Logging;

using Core.Services;

using Microsoft.Win32;

using System;

namespace App.Core.Services;

public interface IUpdaterHandler
{
	void InitializeUpdater();
}

public class DebugFakeUpdaterHandler : IUpdaterHandler
{
	public void InitializeUpdater()
	{
		// Do nothing, since we have a Debugging session
	}
}

public class UpdaterHandler : IUpdaterHandler
{
	private readonly IUpdateWorker _updateWorker;
	private readonly IInternetConnectionService _internetConnectionService;
	private readonly ILogger _logger;

	public UpdaterHandler(
		ISystemEvents systemEvents, 
		IUpdateWorker updateWorker,
		IInternetConnectionService internetConnectionService,
		ILogger logger)
	{
		_updateWorker = updateWorker;
		_internetConnectionService = internetConnectionService;
		_logger = logger;
		// Subscribed in the constructor, so resume events start the worker even if
		// InitializeUpdater returned early for lack of internet.
		systemEvents.PowerModeChanged += OnPowerModeChanged;
	}
	
	public void InitializeUpdater()
	{
		if (!_internetConnectionService.CanConnectToInternet())
		{
			return;
		}

		_logger.Info("Initialize updater");

		try
		{
			_updateWorker.Start();
		}
		catch (Exception e)
		{
			// A start failure is logged as a warning and not rethrown.
			_logger.Warn("Failed to initialize updater", e);
		}
	}

	private void OnPowerModeChanged(object sender, PowerModeChangedEventArgs e)
	{
		switch (e.Mode)
		{
			case PowerModes.Resume:
				_updateWorker.Start();
				break;
			case PowerModes.Suspend:
				_updateWorker.Stop();
				break;
		}
	}
}
