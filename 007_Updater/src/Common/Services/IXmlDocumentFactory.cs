/*
 * Supplies IXmlDocument wrappers through New.
 */
namespace Updater.Common.Services
{
    public interface IXmlDocumentFactory
    {
        IXmlDocument New();
    }
}
