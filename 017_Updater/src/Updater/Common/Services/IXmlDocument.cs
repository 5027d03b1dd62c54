/*
 * Declares an XML document node that loads, saves and imports nodes and controls whitespace
 * preservation.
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
