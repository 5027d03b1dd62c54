/*
 * Endpoint and client settings for the server API, web socket, test site, the login flows and
 * WebDAV. IApiConfigurationProvider adds only Initialize on top of the same read-only values.
 */
namespace Common.Services
{
    public interface IApiConfiguration
    {
        string ApiUri { get; }
        string WebSocketUri { get; }
        string TestSiteUrl { get; }
        string UserAgentPrefix { get; }
        string AuthorizeUri { get; }
        string RedirectUri { get; }
        string FenbeNixASOAuthUrl { get; }
        string FenbeNixASClientId { get; }
        string FenbeNixASClientSecret { get; }
        string IdmOAuthUrl { get; }
        string IdmClientId { get; }
        string IdmClientSecret { get; }
        string WebDavUrl { get; }
    }

    public interface IApiConfigurationProvider : IApiConfiguration
    {
        void Initialize();
    }
}
