/*
 * Exception thrown when a loaded or downloaded configuration fails validation.
 */
using System;

namespace Updater.App.Exceptions
{
    [Serializable]
    public class InvalidConfigurationException : Exception
    {
        public InvalidConfigurationException(String message) :
            base(message)
        {
        }
    }
}
