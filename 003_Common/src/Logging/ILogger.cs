using System;

namespace Common.Logging
{
    /// <summary>
    /// Logging contract with five levels: Debug, Info, Warn, Error and Fatal. Each level has the
    /// same five overloads: a plain message, or a format string with one to four arguments. Every
    /// overload takes an optional trailing exception. Initialize and GetFileHeaderString are the
    /// only members outside these level families.
    /// </summary>
    public interface ILogger
    {
        void Initialize();

        /// <summary>
        /// Overload choice follows the static type of each argument. Debug("copy {0}", path, e)
        /// with e typed Exception binds to the one-argument form, with e as ex. The same call with
        /// e typed object picks the two-argument form, where e becomes arg1.
        /// </summary>
        void Debug(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);

        void Debug(string format, object arg0, object arg1, object arg2, Exception ex = null);

        void Debug(string format, object arg0, object arg1, Exception ex = null);

        void Debug(string format, object arg0, Exception ex = null);

        /// <summary>
        /// Debug("text", ex) with ex typed Exception binds here rather than to the one-argument
        /// format form, because Exception matches more closely than object.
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

        string GetFileHeaderString();
    }
}
