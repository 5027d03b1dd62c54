/*
 * Declares downloading an address to a file or to a string, with a settable text encoding.
 */
using System.Text;

namespace Updater.Common.Adapter
{
  public interface IWebClient
  {
    void DownloadFile(string address, string fileName);
    string DownloadString(string address);

    void SetEncoding(Encoding encoding);
  }
}
