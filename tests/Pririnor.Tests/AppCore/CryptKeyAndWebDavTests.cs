/*
 * Key-password changes and WebDAV drive connections are tested through fakes built with Fake.Of. A
 * ChangeKeyPasswordAction reads its entries from a HubActionChannel whose fake hub records every
 * message sent to the UI, and a stub key controller either fails in a chosen way or records the
 * change. The WebDAV tests use one fixed uptime provider both for picking between the retrying and
 * the basic connection strategy and for the retry handler that counts the attempts.
 */
using System.Security;
using App.Core.Crypt.UserKeyController;
using App.Core.HubCommunication.Crypt;
using App.Core.HubCommunication.Interfaces;
using App.Core.HubCommunication.SignalRBoilerplate;
using App.Core.Notifications;
using App.Core.WebDav.Configuration;
using App.Core.WebDav.Configuration.WebDavConnectionStrategy;
using Common.Adapter;
using Common.Logging;
using Common.WebDav;
using Hub.Common;
using Hub.Common.MessageData;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.AppCore;

/// <summary>The crypt key password rules and the choice of how a WebDAV drive is connected.</summary>
public class CryptKeyAndWebDavTests
{
    /// <summary>
    /// Returns the channel together with the list its fake hub fills, so a test can read back each
    /// message name and payload after the action has run.
    /// </summary>
    private static (HubActionChannel, List<(HubMessageNames.App2Ui, object)>) Channel(object data)
    {
        var sent = new List<(HubMessageNames.App2Ui, object)>();
        // Fake.Of calls the delegate stored under the method's name with the call's arguments, so
        // every SendMessageAsync call is appended to the list.
        var hub = Fake.Of<IHub>(new Dictionary<string, object>
        {
            ["SendMessageAsync"] = (Func<HubMessageNames.App2Ui, object, Task>)((name, message) => { sent.Add((name, message)); return Task.CompletedTask; })
        });
        return (new HubActionChannel(data, hub), sent);
    }

    /// <summary>
    /// The failure value picks the behaviour of ChangePassword: "invalid" throws
    /// InvalidPasswordException, "io" throws IOException, and any other value records "dir|old|new"
    /// in Changes.
    /// </summary>
    private class KeyController(string failure) : IUserKeyController
    {
        public List<string> Changes { get; } = new();
        public void ChangePassword(string backupDirectory, string oldPassword, string newPassword)
        {
            // global:: makes Crypt resolve to the top-level Crypt namespace.
            if (failure == "invalid") throw new global::Crypt.InvalidPasswordException(global::Crypt.CryptCode.HDCRYPT_E_OPENSSL_ERROR);
            if (failure == "io") throw new IOException();
            Changes.Add($"{backupDirectory}|{oldPassword}|{newPassword}");
        }
        public void Generate(string backupDirectory, string password) => throw new NotSupportedException();
        public void Import(string keyFilePath, string password) => throw new NotSupportedException();
        public void CopyKeyFileIntoDirectory(string directoryPath) => throw new NotSupportedException();
        public void DeleteUserKey() => throw new NotSupportedException();
    }

    /// <summary>
    /// The rows cover, in order: an empty old password, a repeat that differs only in case, a wrong
    /// old password reported by the controller, an IO failure reported as Unknown, and a new
    /// password of one space, which is accepted as not empty.
    /// </summary>
    [Theory]
    [InlineData("", "new", "new", null, "PasswordEmpty")]
    [InlineData("old", "new", "New", null, "PasswordRepetitionInvalid")]
    [InlineData("wrong", "new", "new", "invalid", "PasswordInvalid")]
    [InlineData("old", "new", "new", "io", "Unknown")]
    [InlineData("old", " ", " ", null, "None")]
    public async Task ChangingTheKeyPasswordChecksEntriesAndReportsOneResult(string oldPassword, string newPassword, string repeat, string failure, string error)
    {
        var controller = new KeyController(failure);
        var (channel, sent) = Channel(new ChangeCryptKeyPasswordData
        {
            OldPassword = oldPassword, NewPassword = newPassword, NewPasswordRepeat = repeat, ExportCryptKeyPath = "/backup"
        });

        await new ChangeKeyPasswordAction(controller).Execute(channel);

        // Assert.Single requires exactly one message for each row, whether the change succeeds or
        // fails.
        var (name, message) = Assert.Single(sent);
        var result = Assert.IsType<CryptKeyPasswordChangedResult>(message);
        Assert.Equal(HubMessageNames.App2Ui.CryptKeyPasswordChanged, name);
        Assert.Equal(error, result.Error);
        Assert.Equal(error == "None", result.Success);
        // A change is recorded only in the success row. On validation errors the controller is not
        // reached, and the throwing rows record nothing.
        Assert.Equal(error == "None" ? ["/backup|old| "] : [], controller.Changes);
    }

    [Fact]
    public void ANewKeyNeedsAPasswordTypedTwiceAlike()
    {
        var validator = new PasswordValidator();
        // GetErrors takes the password and its repeat and returns an empty list when both match
        // and are not empty.
        Assert.Empty(validator.GetErrors("secret", "secret"));
        Assert.Equal(["PasswordDoesNotMatch"], validator.GetErrors("secret", "Secret"));
        // Both errors can come back together, with the mismatch listed before the empty error.
        Assert.Equal(["PasswordDoesNotMatch", "PasswordEmpty"], validator.GetErrors("", "x"));
    }

    /// <summary>
    /// Gives fixed retry settings: a threshold of 2 retries, no delay and an uptime threshold of
    /// 300. Only UpTimeIsBelowThreshold varies, through the constructor.
    /// </summary>
    private class Uptime(bool below) : IWebDavAutomaticReloginRetryInfoProvider
    {
        public int RetryCountThreshold() => 2;
        public int RetryDelay() => 0;
        public int UpTimeThreshold() => 300;
        public bool UpTimeIsBelowThreshold() => below;
    }

    /// <summary>
    /// Only the row with both auto-startup and a short uptime expects the retrying strategy. The
    /// other two rows expect the basic one.
    /// </summary>
    [Theory]
    [InlineData(true, true, typeof(RetryWebDavConnectionStrategy))]
    [InlineData(true, false, typeof(BasicWebDavConnectionStrategy))]
    [InlineData(false, true, typeof(BasicWebDavConnectionStrategy))]
    public void OnlyAStartupMappingSoonAfterBootRetries(bool isAutoStartup, bool upTimeBelowThreshold, Type expected)
    {
        var uptime = new Uptime(upTimeBelowThreshold);
        // The same uptime object is given to the provider and to the retry handler inside it.
        var provider = new WebDavConnectionStrategyProvider(uptime, new WebDavRetryHandler(uptime, Fake.Of<ITask>()),
            Fake.Of<IWNetWrapper>(), Fake.Of<IUiNotificationService>(), Fake.Of<ILogger>());

        Assert.IsType(expected, provider.GetWebDavConnectionStrategy(isAutoStartup));
    }

    [Fact]
    public void TheRetryingStrategyRetriesAnUnreachableShareThenGivesUpWithANotice()
    {
        var attempts = 0;
        var notices = 0;
        // Each drive creation attempt is counted and fails with BadNetName, so the share never
        // becomes reachable.
        var wNet = Fake.Of<IWNetWrapper>(new Dictionary<string, object>
        {
            ["CreateNewNetDrive"] = (Func<char, string, SecureString, NetDriveCreationResult>)((_, _, _) =>
            {
                attempts++;
                return new NetDriveCreationResult { ReturnCode = WNetError.BadNetName };
            })
        });
        var notifications = Fake.Of<IUiNotificationService>(new Dictionary<string, object>
        {
            ["ShowWebDavAutomaticRetryFailed"] = (Action)(() => notices++)
        });
        var uptime = new Uptime(true);
        // Delay returns an already completed task, so the retries run without waiting.
        var task = Fake.Of<ITask>(new Dictionary<string, object> { ["Delay"] = (Func<int, Task>)(_ => Task.CompletedTask) });
        var strategy = new RetryWebDavConnectionStrategy(wNet, new WebDavRetryHandler(uptime, task), notifications, Fake.Of<ILogger>());

        // After the last attempt, the strategy returns that attempt's error code.
        Assert.Equal(WNetError.BadNetName, strategy.CreateWebDavConnection('W', "alias", new SecureString()));
        // Three attempts against a retry threshold of 2 are the first try plus two retries.
        Assert.Equal(3, attempts);
        Assert.Equal(1, notices);
    }
}
