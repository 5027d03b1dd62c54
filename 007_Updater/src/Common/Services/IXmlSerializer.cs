/*
 * Wraps an XmlSerializer that reads and writes objects through IFileStream wrappers instead of raw
 * streams.
 */
using Updater.Common.Adapter;
using System.Xml.Serialization;

namespace Updater.Common.Services
{
    public interface IXmlSerializer
    {
        XmlSerializer Instance { get; }
        object Deserialize(IFileStream fileStream);
        void Serialize(IFileStream fileStream, object o);
    }
}
