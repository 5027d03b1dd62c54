/*
 * Runs an XmlSerializer against the stream held by an IFileStream. The cast to Stream throws if
 * the wrapper holds anything else, and the caller keeps ownership of the stream.
 */
using System.IO;
using System.Xml.Serialization;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
  public class XmlSerializerAdapter : IXmlSerializer
  {
    public XmlSerializer Instance { get; }

    public XmlSerializerAdapter(XmlSerializer instance)
    {
      Instance = instance;
    }

    public object Deserialize(IFileStream fileStream)
    {
      return Instance.Deserialize((Stream) fileStream.Instance);
    }

    public void Serialize(IFileStream fileStream, object o)
    {
      Instance.Serialize((Stream) fileStream.Instance, o);
    }
  }
}
