/*
 * Implements the logging interface by writing every message to standard output, with no level tag,
 * timestamp or file. All five levels share the same shape: overloads taking zero to four format
 * arguments pass them to Console.WriteLine's composite formatting. Any exception given is then
 * printed on its own following line through its ToString text, which includes the stack trace.
 * Because the output is the same at every level, the console cannot tell Debug from Error.
 */
using System;
using Common.Logging;

namespace Common.Services
{
    public class ConsoleLogger : ILogger
    {
        /// <summary>
        /// Does nothing, and writing works whether or not this has been called.
        /// </summary>
        public void Initialize()
        { }

        /// <summary>
        /// Placeholders {0} to {3} in the format take the four arguments. A stray brace, or an
        /// index past {3}, makes the formatting throw FormatException.
        /// </summary>
        public void Debug(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2, arg3);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// An Exception passed after three arguments lands in ex here rather than in arg3 of the
        /// four-argument overload, because Exception is the closer match.
        /// </summary>
        public void Debug(string format, object arg0, object arg1, object arg2, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Debug(string format, object arg0, object arg1, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Debug(string format, object arg0, Exception ex = null)
        {
            Console.WriteLine(format, arg0);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Writes the message verbatim with no composite formatting, so braces in it are printed as
        /// they are. A call passing just a message and an exception binds here, since Exception is
        /// a closer match than object in the one-argument format overload.
        /// </summary>
        public void Debug(string msg, Exception ex = null)
        {
            Console.WriteLine(msg);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Gives the same output as the matching Debug overload, and the level is not shown.
        /// </summary>
        public void Info(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2, arg3);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Info(string format, object arg0, object arg1, object arg2, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Info(string format, object arg0, object arg1, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Info(string format, object arg0, Exception ex = null)
        {
            Console.WriteLine(format, arg0);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Console.WriteLine with a null message prints an empty line.
        /// </summary>
        public void Info(string msg, Exception ex = null)
        {
            Console.WriteLine(msg);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Fatal only writes the line like the other levels. It does not stop the program or
        /// rethrow the exception.
        /// </summary>
        public void Fatal(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2, arg3);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Fatal(string format, object arg0, object arg1, object arg2, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Fatal(string format, object arg0, object arg1, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Fatal(string format, object arg0, Exception ex = null)
        {
            Console.WriteLine(format, arg0);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Fatal(string msg, Exception ex = null)
        {
            Console.WriteLine(msg);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Writes exactly what Info would for the same arguments.
        /// </summary>
        public void Warn(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2, arg3);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Warn(string format, object arg0, object arg1, object arg2, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Warn(string format, object arg0, object arg1, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Warn(string format, object arg0, Exception ex = null)
        {
            Console.WriteLine(format, arg0);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Warn(string msg, Exception ex = null)
        {
            Console.WriteLine(msg);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Like every other level, this prints the exception after the message only when ex is not
        /// null. A null ex adds no blank line.
        /// </summary>
        public void Error(string format, object arg0, object arg1, object arg2, object arg3, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2, arg3);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Error(string format, object arg0, object arg1, object arg2, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1, arg2);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Error(string format, object arg0, object arg1, Exception ex = null)
        {
            Console.WriteLine(format, arg0, arg1);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Error(string format, object arg0, Exception ex = null)
        {
            Console.WriteLine(format, arg0);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        public void Error(string msg, Exception ex = null)
        {
            Console.WriteLine(msg);
            if (ex != null)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Returns a fixed text rather than any header built from run-time data.
        /// </summary>
        public string GetFileHeaderString()
        {
            return "TestHeader";
        }
    }
}
