using System.Reflection;
using Common.Services;

namespace Core.Services;

/// <summary>
/// "PREFIX/version (OS)" with the running program's version, e.g. "PRIRINOR_WS/1.2.3.0 (Unix 6.1.0)".
/// </summary>
public class UserAgentProvider : IUserAgentProvider
{
    private readonly IApiConfiguration _apiConfiguration;

    public UserAgentProvider(IApiConfiguration apiConfiguration)
    {
        _apiConfiguration = apiConfiguration;
    }

    public string GetUserAgent() =>
        $"{_apiConfiguration.UserAgentPrefix}/{(Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version} ({Environment.OSVersion})";
}
