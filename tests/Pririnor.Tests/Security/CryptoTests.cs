/*
 * Checks that two ICrypto instances, each from its own container, agree on a session by swapping
 * keys during WrapUxStartup and can then seal and open each other's messages. KeyOf takes the text
 * after "--key:" in a space-separated parameter string, and its Single call throws unless exactly
 * one such part exists. Before any exchange, and after a reply key of the wrong length, Encrypt
 * and Decrypt throw CryptoSessionNotInitialized.
 */
using App.Core.HubCommunication.Security;
using Autofac;
using Security.Exceptions;
using Security.Infrastructure;
using Xunit;

namespace Pririnor.Tests.Security;

/// <summary>
/// Two Crypto instances from the app's registrations play the app and the UI: each hands its
/// public key in the "--key:" start parameter and takes the other's back as the UI's reply.
/// </summary>
public class CryptoTests
{
    private static ICrypto NewCrypto()
    {
        var builder = new ContainerBuilder();
        SecurityIoCConfig.AddSecurityRegistrations(builder);
        return builder.Build().Resolve<ICrypto>();
    }

    private static string KeyOf(string parameters) =>
        parameters.Split(' ').Single(p => p.StartsWith("--key:"))["--key:".Length..];

    [Fact]
    public async Task Key_exchange_gives_both_sides_one_session_key_and_messages_cross_both_ways()
    {
        ICrypto app = NewCrypto(), ui = NewCrypto();
        string appParameters = null;
        await app.WrapUxStartup(async parameters =>
        {
            appParameters = parameters;
            string uiKey = null;
            await ui.WrapUxStartup(uiParameters =>
            {
                uiKey = KeyOf(uiParameters);
                // The UI's reply is the app's key, and the outer callback then returns the UI's
                // key as the app's reply, so each side ends up holding the other's key.
                return Task.FromResult(KeyOf(parameters));
            });
            return uiKey;
        });
        Assert.EndsWith(" --prefix:###ClientKey", appParameters);

        var sealedMessage = app.Encrypt("{\"target\":\"ClientInfo\"} äö");
        Assert.Equal("{\"target\":\"ClientInfo\"} äö", ui.Decrypt(sealedMessage));
        Assert.Equal("reply", app.Decrypt(ui.Encrypt("reply")));
        Assert.NotEqual(sealedMessage, app.Encrypt("{\"target\":\"ClientInfo\"} äö")); // a fresh nonce each time

        var stranger = NewCrypto();
        // The stranger holds the app's key but the app never took the stranger's, so the two share
        // no session and the app's sealed message will not open.
        await stranger.WrapUxStartup(_ => Task.FromResult(KeyOf(appParameters)));
        Assert.ThrowsAny<Exception>(() => stranger.Decrypt(sealedMessage));
    }

    [Fact]
    public async Task Crypto_refuses_work_before_the_exchange_and_a_reply_key_of_the_wrong_length()
    {
        var crypto = NewCrypto();
        Assert.Throws<CryptoSessionNotInitialized>(() => crypto.Encrypt("x"));
        Assert.Throws<CryptoSessionNotInitialized>(() => crypto.Decrypt("00"));

        var error = await Assert.ThrowsAsync<InvalidKeyExchangeData>(() => crypto.WrapUxStartup(_ => Task.FromResult("0A0B0C")));
        Assert.Equal("Expected 32 bytes, but received 3", error.Message);
        Assert.Throws<CryptoSessionNotInitialized>(() => crypto.Encrypt("x"));
    }
}
