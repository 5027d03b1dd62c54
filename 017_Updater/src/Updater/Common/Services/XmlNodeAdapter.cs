/*
 * Wraps an XmlNode behind IXmlNode and wraps every node it hands back as well.
 */
using System.Xml;

namespace Updater.Common.Services
{
  public class XmlNodeAdapter : IXmlNode
  {
    public XmlNode Instance { get; }

    public IXmlDocument OwnerDocument
    {
      get
      {
        // A new wrapper is made on each read, so two reads never return the same adapter object.
        return new XmlDocumentAdapter(Instance.OwnerDocument);
      }
    }

    public string InnerText
    {
      get
      {
        return Instance.InnerText;
      }
      set {
        Instance.InnerText = value;
      }
    }

    public XmlNodeAdapter(XmlNode instance)
    {
      Instance = instance;
    }

    public void AppendChild(IXmlNode xmlNode)
    {
      Instance.AppendChild(xmlNode.Instance);
    }

    public IXmlNode SelectSingleNode(string xPath)
    {
      // When nothing matches, the result is an adapter around null rather than null itself, so
      // callers have to check its Instance.
      return new XmlNodeAdapter(Instance.SelectSingleNode(xPath));
    }
  }
}
