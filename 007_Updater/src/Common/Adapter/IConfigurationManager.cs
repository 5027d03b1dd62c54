/*
 * Reads one application setting by name and returns its value as a string.
 */
namespace Updater.Common.Adapter
{
    public interface IConfigurationManager
    {
        string AppSettings(string name);
    }
}
