/*
 * Chooses test or live API settings once, in Initialize, and then forwards every setting to that
 * choice. The choice depends only on whether a marker file exists in the app's local data folder.
 * Server, socket, test-site, authorize and FenbeNix OAuth addresses pass through
 * ServerSetting.Apply, while the remaining values are returned unchanged. Initialize must run
 * before any property is read, because until then every getter dereferences a null configuration.
 */
using System.IO;
using Common.Services;
using Common.Services.AppService;

namespace Pririnor.Shared.ApiConfigurations
{
  /// <summary>
  /// Forwards every setting to the live or test configuration that Initialize chooses; the server
  /// addresses go through ServerSetting, which can point them at another server.
  /// </summary>
  public class ApiConfigurationProvider : IApiConfigurationProvider, IApiConfiguration
  {
    /// <summary>
    /// Only the file's existence is checked; its contents are never read.
    /// </summary>
    private const string TESTAPI_FILE = "testapi.txt";

    private readonly IAppService _appService;

    /// <summary>
    /// Stays null until Initialize assigns it, and is replaced if Initialize runs again.
    /// </summary>
    private IApiConfiguration _apiConfiguration;

    public ApiConfigurationProvider(IAppService appService)
    {
      _appService = appService;
    }

    public void Initialize()
    {
      // For example, this gives the local application data folder followed by "testapi.txt".
      var testConfigPath = Path.Combine(_appService.LocalApplicationDataFolderPath, TESTAPI_FILE);
      if (File.Exists(testConfigPath))
      {
        _apiConfiguration = new TestApiConfiguration();
      }
      else
        _apiConfiguration = new LiveApiConfiguration();
    }

    public string ApiUri => ServerSetting.Apply(_apiConfiguration.ApiUri);

    public string WebSocketUri => ServerSetting.Apply(_apiConfiguration.WebSocketUri);

    public string TestSiteUrl => ServerSetting.Apply(_apiConfiguration.TestSiteUrl);

    /// <summary>
    /// This value, the redirect URI, the client credentials, the Idm values and the WebDAV host are
    /// not passed through ServerSetting.Apply.
    /// </summary>
    public string UserAgentPrefix => _apiConfiguration.UserAgentPrefix;

    public string AuthorizeUri => ServerSetting.Apply(_apiConfiguration.AuthorizeUri);

    public string RedirectUri => _apiConfiguration.RedirectUri;

    public string FenbeNixASOAuthUrl => ServerSetting.Apply(_apiConfiguration.FenbeNixASOAuthUrl);

    public string FenbeNixASClientId => _apiConfiguration.FenbeNixASClientId;

    public string FenbeNixASClientSecret => _apiConfiguration.FenbeNixASClientSecret;

    public string IdmOAuthUrl => _apiConfiguration.IdmOAuthUrl;

    public string IdmClientId => _apiConfiguration.IdmClientId;

    public string IdmClientSecret => _apiConfiguration.IdmClientSecret;

    public string WebDavUrl => _apiConfiguration.WebDavUrl;
  }
}
