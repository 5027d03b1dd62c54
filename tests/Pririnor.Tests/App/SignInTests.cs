using Xunit;

namespace Pririnor.Tests.App;

[Collection("AppRun")]
public class SignInTests
{
    /// <summary>
    /// J1 and J16 as the user runs them: a made-up code is refused; alice signs in, the user
    /// database is written and the sync process started; after a restart she is still signed in
    /// (her credentials are read back from the Credential Manager and DPAPI stand-ins); signing out
    /// ends the sync process, and her code can't be used again.
    /// </summary>
    [Fact]
    public void The_app_signs_in_keeps_the_sign_in_over_a_restart_and_signs_out()
    {
        using var run = new AppRun();
        run.Start();

        Assert.Contains("NotificationFailedLogin", run.Call("LoginRequest {\"LoginCode\":\"made-up\"}", "<- ShowNotification"));
        // The refused sign-in's own LoginResponse comes after its notification.
        run.WaitFor("-> LoginRequest done");

        var code = AppRun.LoginCode();
        var response = run.Call($"LoginRequest {{\"LoginCode\":\"{code}\"}}", "<- LoginResponse");
        Assert.Contains("\"IsLoggedIn\":true", response);
        Assert.Contains("\"UserName\":\"alice\"", response);
        Assert.True(File.Exists(Path.Combine(run.DataFolder, "user.db")));
        run.WaitFor("<- OnboardingUiTrigger");
        Assert.True(run.SyncProcessRuns());

        run.Stop();
        Assert.True(SpinWait.SpinUntil(() => !run.SyncProcessRuns(), 20000));
        run.Start();
        Assert.Contains("\"IsLoggedIn\":true", run.Call("GetLoginInfo", "<- GetLoginInfoResponse"));

        Assert.Contains("\"IsLoggedIn\":false", run.Call("LogoutRequest", "<- LoginInfoResponse"));
        Assert.True(SpinWait.SpinUntil(() => !run.SyncProcessRuns(), 20000));
        Assert.Contains("NotificationFailedLogin", run.Call($"LoginRequest {{\"LoginCode\":\"{code}\"}}", "<- ShowNotification"));
    }
}
