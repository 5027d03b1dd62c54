/*
 * Wraps an XmlDocument so that loading, saving, importing and whitespace handling go through
 * IXmlDocument, while node operations come from the base XmlNodeAdapter.
 */
using System.Xml;

namespace Updater.Common.Services
{
  public class XmlDocumentAdapter : XmlNodeAdapter, IXmlDocument
  {
    /// <summary>
    /// Hides the base Instance with a document-typed reference to the same object.
    /// </summary>
    private readonly XmlDocument Instance;

    public XmlDocumentAdapter(XmlDocument instance)
      : base(instance)
    {
      Instance = instance;
    }

    public void Load(string filePath)
    {
      Instance.Load(filePath);
    }

    public bool PreserveWhitespace
    {
      get
      {
        return Instance.PreserveWhitespace;
      }
      set {
        Instance.PreserveWhitespace = value;
      }
    }

    public IXmlNode ImportNode(IXmlNode xmlNode, bool deep)
    {
      // The imported copy belongs to this document but is not attached; AppendChild places it.
      return new XmlNodeAdapter(Instance.ImportNode(xmlNode.Instance, deep));
    }

    public void Save(string filePath)
    {
      Instance.Save(filePath);
    }
  }
}
