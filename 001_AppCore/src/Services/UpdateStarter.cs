/*
 * Launches the external updater program from an Updater folder next to the running assembly,
 * passing silent and language arguments. It does nothing when offline. Any launch failure is
 * logged and rethrown. The update time is recorded only after a successful start, and that time
 * later sets the timer delay.
 */
using Common.Adapter;
using Common.Logging;
using Common.Services.AppService;

using Core.Services;

using System.Diagnostics;
using System;
using System.IO;

namespace App.Core.Services;

public interface IUpdateStarter
{
	void ExecuteUpdate();
}

public class UpdateStarter : IUpdateStarter
{
	private readonly IAppService _appService;
	private readonly IAssemblyFactory _assemblyFactory;
	private readonly ICultureService _cultureService;
	private readonly IInternetConnectionTester _internetConnectionTester;
	private readonly ILogger _logger;
	private readonly IPath _path;
	private readonly IProcessFactory _processFactory;
	private readonly IUpdateWorkerConfig _updateWorkerConfig;

	public UpdateStarter(
		IAppService appService,
		IAssemblyFactory assemblyFactory,
		ICultureService cultureService,
		IInternetConnectionTester internetConnectionTester,
		ILogger logger,
		IProcessFactory processFactory,
		IUpdateWorkerConfig updateWorkerConfig,
		IPath path)
	{
		_appService = appService;
		_assemblyFactory = assemblyFactory;
		_cultureService = cultureService;
		_internetConnectionTester = internetConnectionTester;
		_logger = logger;
		_processFactory = processFactory;
		_updateWorkerConfig = updateWorkerConfig;
		_path = path;
	}

	public void ExecuteUpdate()
	{
		if (!_internetConnectionTester.IsOnline())
		{
			return;
		}

		try
		{
			string location = _assemblyFactory.GetExecutingAssemblyLocation();
			if (string.IsNullOrEmpty(location))
			{
				throw new Exception("Could not get location of executing assembly");
			}

			string directoryName = _path.GetDirectoryName(location);
			var processStartInfo = new ProcessStartInfo
			{
				Arguments = $"-silent {false} " + $"-lang {_cultureService.GetCultureInfo()}",
				FileName = Path.Combine(directoryName, "Updater", _appService.UpdateAppName),
				UseShellExecute = true
			};
			_processFactory.Start(processStartInfo);
		}
		catch (Exception e)
		{
			_logger.Error("Error Executing Update", e);
			throw;
		}

		// Reached only when the launch did not throw; an offline return also leaves the last
		// update time unchanged.
		_updateWorkerConfig.InitLastUpdateDateTime();
	}
}
