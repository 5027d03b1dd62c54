using Xunit;

namespace Pririnor.Tests.App;

[Collection("AppRun")]
public class ClientInfoConsentAndCloseTests
{
    /// <summary>
    /// J8 as the user runs it: the locale and the sign-in address follow the system's language
    /// (German, then French after a restart); the features come from the server; after the
    /// initial sync set-up (both consents declined) the consent is changed and kept, and
    /// with marketing accepted the server's two messages are shown; the shell-extension switch is kept over the restart; CloseAppRequest
    /// ends the app and its sync process.
    /// </summary>
    [Fact]
    public void The_app_answers_from_its_sources_keeps_the_choices_and_closes()
    {
        using var run = new AppRun(ownServer: true);
        run.Settings["LANG"] = "de_DE.UTF-8";
        run.Start();
        Assert.Contains("{\"Locale\":\"de\"}", run.Call("LocaleRequest", "<- LocaleChanged"));
        Assert.Contains($"{run.ServerAddress}/client/authorize?response_type=code&", run.Call("GetClientInfo", "<- ClientInfo"));
        Assert.Contains("&lang=de\"", run.Received("<- ClientInfo")[0]);

        run.SignInAndSetUpSync();
        Assert.Contains("\"HasBackup\":true,\"HasCrypt\":true", run.Call("GetFeatureActivation", "<- FeatureActivationResponse"));
        run.Call("SetConsent {\"SendUserStatistics\":false,\"SendMarketingMessages\":true}", "-> SetConsent done");
        Assert.Contains("{\"SendUserStatistics\":false,\"SendMarketingMessages\":true}", run.Call("GetConsentRequest", "<- ConsentData"));
        run.Call("ShowMarketingMessageRequest", "<- MarketingMessage");
        run.WaitFor("<- MarketingMessage [{\"Url\":\"" + run.ServerAddress + "/pririnor/windows/00016/news.html\"");

        run.Call("SetUseShellExtensions {\"UseShellExtensions\":false}", "<- SetUseShellExtensionsResponse");
        run.Stop();
        run.Settings["LANG"] = "fr_FR.UTF-8";
        run.Start();
        Assert.Contains("{\"Locale\":\"fr\"}", run.Call("LocaleRequest", "<- LocaleChanged"));
        Assert.Contains("{\"UseShellExtensions\":false}", run.Call("GetUseShellExtensions", "<- GetUseShellExtensionsResponse"));
        Assert.True(SpinWait.SpinUntil(run.SyncProcessRuns, 30000));

        run.Call("CloseAppRequest", "<- ShutdownUiProcess");
        Assert.True(run.Exits(30000));
        Assert.True(SpinWait.SpinUntil(() => !run.SyncProcessRuns(), 20000));
    }
}
