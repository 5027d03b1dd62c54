/*
 * Wraps a web client that downloads an address to a file or a string, with a settable text
 * encoding.
 */
using System.Text;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IWebClient
    {
        void DownloadFile(string address, string fileName);

        string DownloadString(string address);

        void SetEncoding(Encoding encoding);
    }
}
