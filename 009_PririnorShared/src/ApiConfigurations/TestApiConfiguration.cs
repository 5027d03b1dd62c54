/*
 * Fixed staging endpoints and OAuth client values, with the same shape as the live settings.
 */
using Common.Debugging;
using Common.Services;

namespace Pririnor.Shared.ApiConfigurations
{
  public class TestApiConfiguration : IApiConfiguration
  {
    public string ApiUri => "https://api.staging.example/2.1";

    public string WebSocketUri => "wss://api.staging.example/2.1/subscribe";

    /// <summary>
    /// A literal, unlike the live version, but it equals ApiUri plus "/changelog/languages".
    /// </summary>
    public string TestSiteUrl => "https://api.staging.example/2.1/changelog/languages";

    public string UserAgentPrefix => "PRIRINOR_WS";

    public string AuthorizeUri =>
      FenbeNixASOAuthUrl + "/client/authorize?response_type=code&client_id=" + FenbeNixASClientId + "&scope=rw&lang={0}";

    /// <summary>
    /// Ends in "?", unlike the live redirect URI.
    /// </summary>
    public string RedirectUri => "http://localhost:12345/?";

    public string FenbeNixASOAuthUrl => "https://www.staging.example";

    public string FenbeNixASClientId => "<TEST_CLIENT_ID>";

    public string FenbeNixASClientSecret => "<TEST_CLIENT_SECRET>";

    public string IdmOAuthUrl => string.Empty;

    public string IdmClientId => string.Empty;

    public string IdmClientSecret => string.Empty;

    /// <summary>
    /// No WebDAV host is given; the value comes from Debugging.BreakOrReturnEmptyString.
    /// </summary>
    public string WebDavUrl => Debugging.BreakOrReturnEmptyString();
  }
}
