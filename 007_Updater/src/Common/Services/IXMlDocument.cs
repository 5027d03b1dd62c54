/*
 * Wraps an XML document: loading and saving files, importing nodes from other documents, and
 * controlling whitespace preservation.
 */
namespace Updater.Common.Services
{
    public interface IXmlDocument : IXmlNode
    {
        void Load(string filePath);
        IXmlNode ImportNode(IXmlNode node, bool deep);
        void Save(string filePath);

        bool PreserveWhitespace { get; set; }
    }
}
