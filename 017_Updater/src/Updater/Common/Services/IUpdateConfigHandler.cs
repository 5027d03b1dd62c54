/*
 * Declares parsing an update config from XML text or a file, validating the raw XML, the config
 * and its payload, and writing a config back out to an XML file.
 */
using Updater.Common.Models;

namespace Updater.Common.Services
{
  public interface IUpdateConfigHandler
  {
    UpdateConfig ParseConfigFromXmlString(string xml);
    UpdateConfig ParseConfigFromXmlFile(string path);
    bool ValidateXmlUpdateConfig(string xml);
    bool IsUpdateConfigPayloadValid(UpdateConfigPayload updateConfigPayload);
    bool IsUpdateConfigValid(UpdateConfig updateConfig);
    void SerializeUpdateConfigToXml(UpdateConfig updateConfig, string path);
  }
}
