/*
 * Reads one appSettings entry from the application configuration by key; a key that is not there
 * yields null.
 */
using System.Configuration;

namespace Updater.Common.Adapter
{
  public class ConfigurationManagerAdapter : IConfigurationManager
  {
    public string AppSettings(string name)
    {
      return ConfigurationManager.AppSettings[name];
    }
  }
}
