/*
 * Wraps an XmlNode and exposes its owner document, its inner text, appending children, and
 * selecting one node by XPath.
 */
using System.Xml;

namespace Updater.Common.Services
{
    public interface IXmlNode
    {
        XmlNode Instance { get; }
        IXmlDocument OwnerDocument { get; }
        string InnerText { get; set; }
        void AppendChild(IXmlNode xmlNode);
        IXmlNode SelectSingleNode(string xPath);
    }
}
