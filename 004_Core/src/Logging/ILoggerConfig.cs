/*
 * Exposes the log file path as a read-only property.
 */
namespace Core.Logging
{
    public interface ILoggerConfig
    {
        string LogFilePath { get; }
    }
}
