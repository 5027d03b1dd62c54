/*
 * Supplies the log file path as log.txt inside the local application data logs folder that
 * IAppService reports.
 */
using Core.Logging;
using Common.Services.AppService;

namespace App.Core;

internal class LoggerConfig : ILoggerConfig
{
    private readonly IAppService _appService;

    public LoggerConfig(IAppService appService)
    {
        _appService = appService;
    }

    public string LogFilePath => System.IO.Path.Combine(_appService.LocalApplicationDataLogsFolderPath, "log.txt");
}
