/*
 * Makes blocking downloads, to a file or to a string, through the wrapped WebClient.
 */
using System.Net;
using System.Text;
using Updater.Common.Interfaces;

namespace Updater.Common.Adapter
{
  /// <summary>
  /// One WebClient per adapter; every request carries the updater's user agent.
  /// </summary>
  public class WebClientAdapter : IWebClient
  {
    private readonly WebClient _webClient = new WebClient();

    public WebClientAdapter(IUserAgent userAgent)
    {
      _webClient.Headers[HttpRequestHeader.UserAgent] = userAgent.GetUserAgentString();
    }

    /// <summary>
    /// Blocks until the download is done and overwrites any existing file at fileName.
    /// </summary>
    public void DownloadFile(string address, string fileName) => _webClient.DownloadFile(address, fileName);
    public string DownloadString(string address) => _webClient.DownloadString(address);
    /// <summary>
    /// The encoding decodes the text that DownloadString returns.
    /// </summary>
    public void SetEncoding(Encoding encoding) => _webClient.Encoding = encoding;
  }
}
