/*
 * Declares a factory that creates new XML document wrappers.
 */
namespace Updater.Common.Services
{
  public interface IXmlDocumentFactory
  {
    IXmlDocument New();
  }
}
