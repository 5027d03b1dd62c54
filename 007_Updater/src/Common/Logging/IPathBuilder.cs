/*
 * Builds a program data path for the given application name.
 */
namespace Updater.Common.Logging
{
    public interface IPathBuilder
    {
        string ProgramDataAppPath(string appName);
    }
}
