/*
 * Provides the ILogger surface on top of one NLog Logger. Each level (Debug, Info, Warn, Error,
 * Fatal) has overloads that take a format with up to four arguments, or a plain message, plus an
 * optional exception. The formatted overloads build the text with string.Format before handing it
 * and the exception to NLog. Subclasses supply the Logger setup and the log file header text.
 */
using System;
using NLog;

namespace Updater.Common.Logging
{
  public abstract class BaseNLogLogger : ILogger
  {
    /// <summary>
    /// This field is static, so one Logger is shared by every instance of every subclass. Nothing
    /// here assigns it, so a subclass must set it before any logging call, or those calls fail with
    /// a null reference.
    /// </summary>
    protected static Logger Log;

    protected abstract void InitNlogLogger();

    public abstract string GetFileHeaderString();

    #region Logger Implementation

    /// <summary>
    /// string.Format runs before NLog checks the level, so the text is built even when Debug output
    /// is disabled. A placeholder that points past the given arguments throws FormatException.
    /// </summary>
    public void Debug(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
    {
      Log.Debug(ex, string.Format(format, arg0, arg1, arg2, arg3));
    }

    public void Debug(string format, object arg0, object arg1, object arg2, Exception ex = null)
    {
      Log.Debug(ex, string.Format(format, arg0, arg1, arg2));
    }

    public void Debug(string format, object arg0, object arg1, Exception ex = null)
    {
      Log.Debug(ex, string.Format(format, arg0, arg1));
    }

    public void Debug(string format, object arg0, Exception ex = null)
    {
      Log.Debug(ex, string.Format(format, arg0));
    }

    /// <summary>
    /// An exception passed as the second argument binds here rather than to the one-argument format
    /// overload, because Exception matches it exactly while the other overload takes object.
    /// </summary>
    public void Debug(string msg, Exception ex = null)
    {
      Log.Debug(ex, msg);
    }

    public void Info(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
    {
      Log.Info(ex, string.Format(format, arg0, arg1, arg2, arg3));
    }

    public void Info(string format, object arg0, object arg1, object arg2, Exception ex = null)
    {
      Log.Info(ex, string.Format(format, arg0, arg1, arg2));
    }

    public void Info(string format, object arg0, object arg1, Exception ex = null)
    {
      Log.Info(ex, string.Format(format, arg0, arg1));
    }

    public void Info(string format, object arg0, Exception ex = null)
    {
      Log.Info(ex, string.Format(format, arg0));
    }

    public void Info(string msg, Exception ex = null)
    {
      Log.Info(ex, msg);
    }

    /// <summary>
    /// Fatal, Warn and Error repeat the same overload set and differ only in which NLog level they
    /// call.
    /// </summary>
    public void Fatal(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
    {
      Log.Fatal(ex, string.Format(format, arg0, arg1, arg2, arg3));
    }

    public void Fatal(string format, object arg0, object arg1, object arg2, Exception ex = null)
    {
      Log.Fatal(ex, string.Format(format, arg0, arg1, arg2));
    }

    public void Fatal(string format, object arg0, object arg1, Exception ex = null)
    {
      Log.Fatal(ex, string.Format(format, arg0, arg1));
    }

    public void Fatal(string format, object arg0, Exception ex = null)
    {
      Log.Fatal(ex, string.Format(format, arg0));
    }

    public void Fatal(string msg, Exception ex = null)
    {
      Log.Fatal(ex, msg);
    }

    public void Warn(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
    {
      Log.Warn(ex, string.Format(format, arg0, arg1, arg2, arg3));
    }

    public void Warn(string format, object arg0, object arg1, object arg2, Exception ex = null)
    {
      Log.Warn(ex, string.Format(format, arg0, arg1, arg2));
    }

    public void Warn(string format, object arg0, object arg1, Exception ex = null)
    {
      Log.Warn(ex, string.Format(format, arg0, arg1));
    }

    public void Warn(string format, object arg0, Exception ex = null)
    {
      Log.Warn(ex, string.Format(format, arg0));
    }

    public void Warn(string msg, Exception ex = null)
    {
      Log.Warn(ex, msg);
    }

    public void Error(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
    {
      Log.Error(ex, string.Format(format, arg0, arg1, arg2, arg3));
    }

    public void Error(string format, object arg0, object arg1, object arg2, Exception ex = null)
    {
      Log.Error(ex, string.Format(format, arg0, arg1, arg2));
    }

    public void Error(string format, object arg0, object arg1, Exception ex = null)
    {
      Log.Error(ex, string.Format(format, arg0, arg1));
    }

    public void Error(string format, object arg0, Exception ex = null)
    {
      Log.Error(ex, string.Format(format, arg0));
    }

    public void Error(string msg, Exception ex = null)
    {
      Log.Error(ex, msg);
    }

    #endregion Logger Implementation
  }
}
