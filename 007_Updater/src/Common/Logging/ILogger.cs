/*
 * Defines a logging contract with five severity levels: Debug, Info, Warn, Error and Fatal. Every
 * level has the same overloads: a plain message, and format strings with one to four arguments.
 * Each overload ends with an optional Exception. GetFileHeaderString supplies the header text for
 * a log file.
 */
using System;

namespace Updater.Common.Logging
{
    public interface ILogger
    {
        /// <summary>
        /// Fixed overloads for one to four arguments cover the common calls without a params array.
        /// Format placeholders {0} to {3} map to arg0 to arg3.
        /// </summary>
        void Debug(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
        void Debug(string format, object arg0, object arg1, object arg2, Exception ex = null);
        void Debug(string format, object arg0, object arg1, Exception ex = null);
        void Debug(string format, object arg0, Exception ex = null);
        /// <summary>
        /// A call such as Debug("Failed", ex) binds here and not to the one-argument format
        /// overload. An Exception matches the Exception parameter more closely than arg0 of type
        /// object, and no default value is needed.
        /// </summary>
        void Debug(string msg, Exception ex = null);

        /// <summary>
        /// Info repeats the Debug overload set, so the same binding rules apply.
        /// </summary>
        void Info(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
        void Info(string format, object arg0, object arg1, object arg2, Exception ex = null);
        void Info(string format, object arg0, object arg1, Exception ex = null);
        void Info(string format, object arg0, Exception ex = null);
        void Info(string msg, Exception ex = null);

        /// <summary>
        /// Fatal uses the same overload shapes as the other levels.
        /// </summary>
        void Fatal(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
        void Fatal(string format, object arg0, object arg1, object arg2, Exception ex = null);
        void Fatal(string format, object arg0, object arg1, Exception ex = null);
        void Fatal(string format, object arg0, Exception ex = null);
        void Fatal(string msg, Exception ex = null);

        /// <summary>
        /// Warn follows the same pattern: a message overload, and format overloads with one to four
        /// arguments.
        /// </summary>
        void Warn(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
        void Warn(string format, object arg0, object arg1, object arg2, Exception ex = null);
        void Warn(string format, object arg0, object arg1, Exception ex = null);
        void Warn(string format, object arg0, Exception ex = null);
        void Warn(string msg, Exception ex = null);

        /// <summary>
        /// Error overloads take the exception last. So Error("Copy of {0} failed", path, ex)
        /// formats path and passes ex separately.
        /// </summary>
        void Error(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null);
        void Error(string format, object arg0, object arg1, object arg2, Exception ex = null);
        void Error(string format, object arg0, object arg1, Exception ex = null);
        void Error(string format, object arg0, Exception ex = null);
        void Error(string msg, Exception ex = null);

        /// <summary>
        /// Return's the file's header string
        /// </summary>
        /// <returns>Returns the file's header string</returns>
        string GetFileHeaderString();
    }
}
