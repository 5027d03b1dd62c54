using Common.IoC;
using Common.Services;

namespace Core.API;

/// <summary>
/// The API and OAuth addresses and client credentials of the configuration the app registered.
/// </summary>
public static class FenbeNixApiParams
{
    private static IApiConfiguration Configuration => IoCContainer.Resolve<IApiConfiguration>();

    public static string ApiUri => Configuration.ApiUri;
    public static string FenbeNixASOAuthUrl => Configuration.FenbeNixASOAuthUrl;
    public static string FenbeNixASClientId => Configuration.FenbeNixASClientId;
    public static string FenbeNixASClientSecret => Configuration.FenbeNixASClientSecret;
}
