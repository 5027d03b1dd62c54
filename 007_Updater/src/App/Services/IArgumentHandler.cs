using System;
using Updater.App.Enumerations;

namespace Updater.App.Services
{
    /// <summary>
    /// Provides an interface for reading the updater's command line arguments.
    /// </summary>
    public interface IArgumentHandler
    {
        /// <summary>
        /// Gets the value of a command line argument.
        /// </summary>
        /// <typeparam name="T">The type the argument value is converted to.</typeparam>
        /// <param name="argument">The argument to be read.</param>
        /// <returns>The argument value.</returns>
        T GetCommandLineArgument<T>(UpdaterArguments argument) where T : IConvertible;
    }
}
