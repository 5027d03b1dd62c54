/*
 * Thrown when the update config cannot be fetched; the second constructor keeps the underlying
 * cause as the inner exception.
 */
using System;

namespace Updater.App.Exceptions
{
    public class DownloadException : Exception
    {
        public DownloadException(string message) : base(message)
        {
        }

        public DownloadException(string message, Exception exception) : base(message, exception)
        {
        }
    }
}
