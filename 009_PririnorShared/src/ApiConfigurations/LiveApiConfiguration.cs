/*
 * Fixed production endpoints, OAuth client values and the user agent prefix; the test-site and
 * authorize addresses are built from the other properties here.
 */
using Common.Services;

namespace Pririnor.Shared.ApiConfigurations
{
  public class LiveApiConfiguration : IApiConfiguration
  {
    public string ApiUri => "https://api.drivehost.example/2.1";

    public string WebSocketUri => "wss://api.drivehost.example/2.1/subscribe";

    public string TestSiteUrl => string.Concat(ApiUri, "/changelog/languages");

    public string UserAgentPrefix => "PRIRINOR_WS";

    /// <summary>
    /// The "{0}" is left unfilled here, so the language must be substituted later.
    /// </summary>
    public string AuthorizeUri => FenbeNixASOAuthUrl + "/client/authorize?response_type=code&client_id=" + FenbeNixASClientId + "&scope=rw&lang={0}";

    public string RedirectUri => "http://localhost:12345/";

    public string FenbeNixASOAuthUrl => "https://drivehost.example";

    public string FenbeNixASClientId => "<LIVE_CLIENT_ID>";

    public string FenbeNixASClientSecret => "<LIVE_CLIENT_SECRET>";

    /// <summary>
    /// All three Idm values are empty.
    /// </summary>
    public string IdmOAuthUrl => string.Empty;

    public string IdmClientId => string.Empty;

    public string IdmClientSecret => string.Empty;

    public string WebDavUrl => "webdav.drivehost.example";
  }
}
