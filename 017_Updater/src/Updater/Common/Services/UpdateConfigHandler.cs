/*
 * Reads, writes and checks UpdateConfig documents. Deserialization goes through XmlSerializer,
 * either from a string or from a file that is first loaded into an XmlDocument with no XML
 * resolver. Signature checking is delegated to the signature service. The version checks require
 * four dot-separated digit groups.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Updater.Common.Models;

namespace Updater.Common.Services
{
    public class UpdateConfigHandler : IUpdateConfigHandler
    {
        private readonly ISignatureService _signatureService;
        private static readonly Regex VersionRegex = new Regex(@"^\d+\.\d+\.\d+\.\d+$");

        public UpdateConfigHandler(ISignatureService signatureService)
        {
            _signatureService = signatureService;
        }

        public UpdateConfig ParseConfigFromXmlString(string xml)
        {
            // Null or empty input yields null rather than a deserializer exception.
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            XmlSerializer serializer = new XmlSerializer(typeof(UpdateConfig));
            using (StringReader reader = new StringReader(xml))
            {
                return (UpdateConfig) serializer.Deserialize(reader);
            }
        }

        public UpdateConfig ParseConfigFromXmlFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            // Loading through an XmlDocument with XmlResolver set to null keeps external resources
            // from being resolved. The OuterXml is then read again by an XmlTextReader that also
            // has no resolver.
            var xmlDoc = new XmlDocument {XmlResolver = null};
            xmlDoc.Load(path);

            using (var writer = new StringReader(xmlDoc.OuterXml))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UpdateConfig));
                using (var reader = new XmlTextReader(writer) {XmlResolver = null})
                {
                    UpdateConfig updateConfig = (UpdateConfig) serializer.Deserialize(reader);
                    reader.Close();
                    writer.Close();
                    return updateConfig;
                }
            }
        }

        public void SerializeUpdateConfigToXml(UpdateConfig updateConfig, string path)
        {
            // A null config is ignored, and the target file is left as it was.
            if (updateConfig == null)
            {
                return;
            }

            var xmlDoc = new XmlDocument {XmlResolver = null};

            var xmlSerializer = new XmlSerializer(updateConfig.GetType());
            using (var memoryStream = new MemoryStream())
            {
                // The serializer output is rewound, loaded into an XmlDocument, and the document
                // then writes the file at path.
                xmlSerializer.Serialize(memoryStream, updateConfig);
                memoryStream.Position = 0;
                xmlDoc.Load(memoryStream);
                xmlDoc.Save(path);
                memoryStream.Close();
            }
        }

        public bool ValidateXmlUpdateConfig(string xml)
        {
            return _signatureService.VerifyXmlString(xml);
        }

        public bool IsUpdateConfigPayloadValid(UpdateConfigPayload updateConfigPayload)
        {
            // A null payload or a null version both count as invalid.
            if (updateConfigPayload?.Version == null)
            {
                return false;
            }

            Match match = VersionRegex.Match(updateConfigPayload.Version);
            if (!match.Success)
            {
                return false;
            }

            return match.Success;
        }

        public bool IsUpdateConfigValid(UpdateConfig updateConfig)
        {
            // updateConfig itself must not be null; only its MinimumSystemVersion is checked,
            // against the same four-part pattern.
            if (updateConfig.MinimumSystemVersion == null)
            {
                return false;
            }

            Match match = VersionRegex.Match(updateConfig.MinimumSystemVersion);
            return match.Success;
        }
    }
}
