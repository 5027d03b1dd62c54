/*
 * Declares an XML node wrapper that exposes the underlying XmlNode, its owner document, inner
 * text, XPath lookup and child appending.
 */
using System.Xml;

namespace Updater.Common.Services
{
  public interface IXmlNode
  {
    XmlNode Instance { get; }

    IXmlDocument OwnerDocument { get; }

    string InnerText { get; set; }

    IXmlNode SelectSingleNode(string xPath);
    void AppendChild(IXmlNode xmlNode);
  }
}
