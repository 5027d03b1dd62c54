/*
 * Sets the log file locations. LoggerConfig points the core logger at syncLog.txt in the per-user
 * local app data folder. SyncProcessStartErrorLogger appends a timestamped record of an exception
 * to syncProcessCrash.log in the app's logs folder.
 */
using Common.Services.AppService;
using Common.Services.PathProvider;

namespace Sync;

public class LoggerConfig : Core.Logging.ILoggerConfig
{
    private readonly ILocalAppDataUserAccountFolderPathProvider
        _localAppDataUserAccountFolderPathProvider;

    public LoggerConfig(ILocalAppDataUserAccountFolderPathProvider
        localAppDataUserAccountFolderPathProvider)
    {
        _localAppDataUserAccountFolderPathProvider =
            localAppDataUserAccountFolderPathProvider;
    }

    public string LogFilePath =>
        Path.Combine(_localAppDataUserAccountFolderPathProvider.FolderPath,
            "syncLog.txt");
}

public static class SyncProcessStartErrorLogger
{
    private const string LogFileName = "syncProcessCrash.log";

    public static void Log(IAppService appService, Exception exception)
    {
        var logFilePath =
            Path.Combine(appService.LocalApplicationDataLogsFolderPath,
                LogFileName);
        var logMessage = GetLogMessage(exception);

        File.AppendAllText(logFilePath, logMessage);
    }

    private static string GetLogMessage(Exception exception)
    {
        var date = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff");
        // Each record holds the local time to ten-thousandths of a second, the message and the
        // exception type, with the stack trace on the next lines.
        return $"{date} | {exception.Message} | {exception.GetType()}\n{exception.StackTrace}\n";
    }
}
