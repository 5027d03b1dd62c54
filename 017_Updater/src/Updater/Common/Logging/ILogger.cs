/*
 * Declares a leveled logging contract with Debug, Info, Warn, Error and Fatal levels. Each level
 * has the same five overloads: a plain message, or a format string with one to four arguments.
 * Every overload ends with an optional exception, so a caught error can be attached to any
 * message.
 */
using System;

namespace Updater.Common.Logging
{
  public interface ILogger
  {
    /// <summary>
    /// Because the exception comes last and is optional, a positional Exception argument is only
    /// taken as ex after all format arguments have been supplied; otherwise name ex explicitly.
    /// </summary>
    void Debug(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
    void Debug(string format, object arg0, object arg1, object arg2, Exception ex = null);
    void Debug(string format, object arg0, object arg1, Exception ex = null);
    void Debug(string format, object arg0, Exception ex = null);
    /// <summary>
    /// A call with a string and an Exception binds here and not to the one-argument format
    /// overload, because Exception converts better than object, so that exception is never
    /// formatted into the message.
    /// </summary>
    void Debug(string msg, Exception ex = null);
    void Info(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
    void Info(string format, object arg0, object arg1, object arg2, Exception ex = null);
    void Info(string format, object arg0, object arg1, Exception ex = null);
    void Info(string format, object arg0, Exception ex = null);
    void Info(string msg, Exception ex = null);
    void Fatal(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
    void Fatal(string format, object arg0, object arg1, object arg2, Exception ex = null);
    void Fatal(string format, object arg0, object arg1, Exception ex = null);
    void Fatal(string format, object arg0, Exception ex = null);
    void Fatal(string msg, Exception ex = null);
    void Warn(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
    void Warn(string format, object arg0, object arg1, object arg2, Exception ex = null);
    void Warn(string format, object arg0, object arg1, Exception ex = null);
    void Warn(string format, object arg0, Exception ex = null);
    void Warn(string msg, Exception ex = null);
    void Error(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
    void Error(string format, object arg0, object arg1, object arg2, Exception ex = null);
    void Error(string format, object arg0, object arg1, Exception ex = null);
    void Error(string format, object arg0, Exception ex = null);
    void Error(string msg, Exception ex = null);

    /// <summary>
    /// Sits apart from the leveled methods and returns a header string for log files.
    /// </summary>
    string GetFileHeaderString();
  }
}
