/*
 * Declares XML serialization and deserialization through file streams, exposing the underlying
 * XmlSerializer instance.
 */
using System.Xml.Serialization;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
  public interface IXmlSerializer
  {
    object Deserialize(IFileStream fileStream);
    void Serialize(IFileStream fileStream, object o);
    XmlSerializer Instance { get; }
  }
}
