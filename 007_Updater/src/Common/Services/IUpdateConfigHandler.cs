using Updater.Common.Models;

namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for update configuration related methods.
    /// </summary>
    public interface IUpdateConfigHandler
    {
        /// <summary>
        /// Parses the update configuration from an XML string.
        /// </summary>
        /// <param name="xml">The XML string.</param>
        /// <returns>The resulting update configuration.</returns>
        UpdateConfig ParseConfigFromXmlString(string xml);

        /// <summary>
        /// Parses the update configuration from an XML file.
        /// </summary>
        /// <param name="path">The path to the XML file.</param>
        /// <returns>The resulting update configuration.</returns>
        UpdateConfig ParseConfigFromXmlFile(string path);

        /// <summary>
        /// Validates the update configuration XML string.
        /// </summary>
        /// <param name="xml">The XML string to be validated.</param>
        /// <returns><c>true</c> if the XML string is valid, <c>false</c> otherwise.</returns>
        bool ValidateXmlUpdateConfig(string xml);

        /// <summary>
        /// Validates an update configuration payload.
        /// </summary>
        /// <param name="updateConfigPayload">The update configuration payload to be checked.</param>
        /// <returns><c>true</c> if the provided update configuration payload is valid, otherwise <c>false</c>.</returns>
        bool IsUpdateConfigPayloadValid(UpdateConfigPayload updateConfigPayload);

        /// <summary>
        /// Validates an update configuration.
        /// </summary>
        /// <param name="updateConfig"></param>
        /// <returns></returns>
        bool IsUpdateConfigValid(UpdateConfig updateConfig);

        /// <summary>
        /// Serializes the update configuration at the specified path.
        /// </summary>
        /// <param name="updateConfig">The update configuration to be serialized.</param>
        /// <param name="path">The storage path.</param>
        void SerializeUpdateConfigToXml(UpdateConfig updateConfig, string path);
    }
}
