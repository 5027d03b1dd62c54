/*
 * Creates empty XmlDocument wrappers with no XmlResolver set, so external resources such as DTDs
 * are not fetched when a document is loaded.
 */
using System.Xml;

namespace Updater.Common.Services
{
  public class XmlDocumentFactory : IXmlDocumentFactory
  {
    public IXmlDocument New()
    {
      var xmlDocumentInstance = new XmlDocument();
      MakeXxeSafe(xmlDocumentInstance);
      return new XmlDocumentAdapter(xmlDocumentInstance);
    }

    private static void MakeXxeSafe(XmlDocument instance)
    {
      instance.XmlResolver = null; /* see https://github.com/SonarSource/sonar-dotnet/issues/829 */
    }
  }
}
