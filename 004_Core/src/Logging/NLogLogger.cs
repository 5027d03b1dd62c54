/*
 * Every ILogger overload below builds its text with string.Format and hands it, with its level and
 * optional exception, to Write, which passes it to one static NLog logger. Initialize swaps NLog's
 * whole configuration for a single size-rolled file target. Calling it again builds a fresh
 * configuration and drops the previous one. Levels Debug, Info, Warn, Error and Fatal are the only
 * ones written.
 */
using NLog;
using NLog.Config;
using NLog.Targets;
using ILogger = Common.Logging.ILogger;

namespace Core.Logging;

/// <summary>
/// Writes the log through NLog into the file the process's ILoggerConfig names; until Initialize
/// runs, messages go to whatever NLog configuration is loaded.
/// </summary>
public class NLogLogger : ILogger
{
    /// <summary>
    /// Static, so every instance shares the logger named Core. Assigning LogManager.Configuration
    /// later redirects it without recreating it.
    /// </summary>
    private static readonly Logger Log = LogManager.GetLogger("Core");
    private readonly ILoggerConfig _loggerConfig;

    public NLogLogger(ILoggerConfig loggerConfig)
    {
        _loggerConfig = loggerConfig;
    }

    public void Initialize()
    {
        // Each entry is one line: timestamp, level, thread id, message, then the exception's type,
        // message and stack trace, following up to 10 nested inner exceptions. The header goes at
        // the top of a new log file.
        var fileTarget = new FileTarget("file")
        {
            FileName = _loggerConfig.LogFilePath,
            Layout = "${longdate} | ${level} | Thread: ${threadid} | ${message} | ${exception:format=type,message,stacktrace:maxInnerExceptionLevel=10}",
            Header = GetFileHeaderString(),
            ArchiveAboveSize = 10 * 1024 * 1024,
            MaxArchiveFiles = 5,
        };
        var config = new LoggingConfiguration();
        // Debug through Fatal covers every level the Write calls here use, so nothing logged by
        // this class is filtered out.
        config.AddRule(LogLevel.Debug, LogLevel.Fatal, fileTarget);
        // Assigning the configuration makes NLog apply it at once to existing loggers, including
        // the static Log. It replaces any earlier rules rather than adding to them.
        LogManager.Configuration = config;
    }

    /// <summary>
    /// The result is the process name, the OS version text and the runtime version, separated by "
    /// | ".
    /// </summary>
    public string GetFileHeaderString() => $"{AppDomain.CurrentDomain.FriendlyName} | {Environment.OSVersion} | .NET {Environment.Version}";

    /// <summary>
    /// A null ex logs the message with an empty exception part.
    /// </summary>
    private static void Write(LogLevel level, string message, Exception ex) => Log.Log(level, ex, message);

    /// <summary>
    /// string.Format runs before anything is logged. A format that names more placeholders than it
    /// is given, for example "{1}" with one argument, throws FormatException, and a null format
    /// throws ArgumentNullException, so the call fails instead of logging.
    /// </summary>
    public void Debug(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null) => Write(LogLevel.Debug, string.Format(format, arg0, arg1, arg2, arg3), ex);
    public void Debug(string format, object arg0, object arg1, object arg2, Exception ex = null) => Write(LogLevel.Debug, string.Format(format, arg0, arg1, arg2), ex);
    public void Debug(string format, object arg0, object arg1, Exception ex = null) => Write(LogLevel.Debug, string.Format(format, arg0, arg1), ex);
    public void Debug(string format, object arg0, Exception ex = null) => Write(LogLevel.Debug, string.Format(format, arg0), ex);
    /// <summary>
    /// A call like Debug(text, exception) binds here, not to the one-argument format overload,
    /// because Exception is the closer match and no optional parameter is left to fill. The
    /// exception is then logged as an exception.
    /// </summary>
    public void Debug(string msg, Exception ex = null) => Write(LogLevel.Debug, msg, ex);
    public void Info(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null) => Write(LogLevel.Info, string.Format(format, arg0, arg1, arg2, arg3), ex);
    public void Info(string format, object arg0, object arg1, object arg2, Exception ex = null) => Write(LogLevel.Info, string.Format(format, arg0, arg1, arg2), ex);
    public void Info(string format, object arg0, object arg1, Exception ex = null) => Write(LogLevel.Info, string.Format(format, arg0, arg1), ex);
    public void Info(string format, object arg0, Exception ex = null) => Write(LogLevel.Info, string.Format(format, arg0), ex);
    public void Info(string msg, Exception ex = null) => Write(LogLevel.Info, msg, ex);
    public void Fatal(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null) => Write(LogLevel.Fatal, string.Format(format, arg0, arg1, arg2, arg3), ex);
    public void Fatal(string format, object arg0, object arg1, object arg2, Exception ex = null) => Write(LogLevel.Fatal, string.Format(format, arg0, arg1, arg2), ex);
    public void Fatal(string format, object arg0, object arg1, Exception ex = null) => Write(LogLevel.Fatal, string.Format(format, arg0, arg1), ex);
    public void Fatal(string format, object arg0, Exception ex = null) => Write(LogLevel.Fatal, string.Format(format, arg0), ex);
    public void Fatal(string msg, Exception ex = null) => Write(LogLevel.Fatal, msg, ex);
    /// <summary>
    /// Warn is the level the pipe error handler uses when a connection is lost.
    /// </summary>
    public void Warn(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null) => Write(LogLevel.Warn, string.Format(format, arg0, arg1, arg2, arg3), ex);
    public void Warn(string format, object arg0, object arg1, object arg2, Exception ex = null) => Write(LogLevel.Warn, string.Format(format, arg0, arg1, arg2), ex);
    public void Warn(string format, object arg0, object arg1, Exception ex = null) => Write(LogLevel.Warn, string.Format(format, arg0, arg1), ex);
    public void Warn(string format, object arg0, Exception ex = null) => Write(LogLevel.Warn, string.Format(format, arg0), ex);
    public void Warn(string msg, Exception ex = null) => Write(LogLevel.Warn, msg, ex);
    /// <summary>
    /// Error(message, e) reaches the plain overload at the end of this group, and the layout writes
    /// e's stack trace.
    /// </summary>
    public void Error(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null) => Write(LogLevel.Error, string.Format(format, arg0, arg1, arg2, arg3), ex);
    public void Error(string format, object arg0, object arg1, object arg2, Exception ex = null) => Write(LogLevel.Error, string.Format(format, arg0, arg1, arg2), ex);
    public void Error(string format, object arg0, object arg1, Exception ex = null) => Write(LogLevel.Error, string.Format(format, arg0, arg1), ex);
    public void Error(string format, object arg0, Exception ex = null) => Write(LogLevel.Error, string.Format(format, arg0), ex);
    public void Error(string msg, Exception ex = null) => Write(LogLevel.Error, msg, ex);
}
