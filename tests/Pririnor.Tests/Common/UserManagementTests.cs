/*
 * Covers the user layer: field-by-field encryption of stored User rows with a key derived from a
 * password, and merging an in-memory user with rows from the local database and from the server.
 * It also covers the current-user cache and the credential store that creates and protects the
 * user database password and salt. Encryption here is real, built from a password-based key
 * derivation and an AES algorithm factory. The credential repository and the secret protector are
 * in-memory fakes.
 */
using System.Text;
using Common.AppCredentialManagement;
using Common.DB.Encryption;
using Common.DB.Models;
using Common.Enumerations;
using Common.Services.AppCredentialCorruptionHandler;
using Common.Services.HashEncryptionService;
using Common.UserManagement;
using Xunit;

namespace Pririnor.Tests.Common;

public class UserManagementTests
{
    /// <summary>
    /// Builds the same encryption stack from a password alone, so two calls with different
    /// passwords give keys that cannot read each other's data.
    /// </summary>
    private static UserEncryption Encryption(string password)
    {
        var config = new Config { Password = Encoding.UTF8.GetBytes(password) };
        var service = new HashEncryptionService(new Rfc2898HashEncryptionDeriveBytesFactory(config), new AesManagedHashEncryptionAlgorithmFactory(config));
        return new UserEncryption(service, new Base64UserEncryptionEncoding());
    }

    /// <summary>
    /// One object serves both configs: a 32-byte key and a 16-byte IV for the cipher, and a fixed
    /// salt with 1000 iterations for deriving them from the password.
    /// </summary>
    private class Config : IHashEncryptionAlgorithmConfig, IHashEncryptionDeriveBytesConfig
    {
        public int KeyCb => 32;
        public int IvCb => 16;
        public byte[] Password { get; init; }
        public byte[] Salt => Encoding.UTF8.GetBytes("salt-of-the-user-db");
        public int Iterations => 1000;
    }

    [Fact]
    public void Stored_users_are_encrypted_field_by_field_and_only_the_same_key_reads_them()
    {
        var user = new User { Id = 7, Account = "acc-1", Alias = "alice", RefreshToken = "rt", AccessToken = "at", Email = null, IsAdmin = true };
        var encryption = Encryption("db-password");

        // EncryptUser returns a new User and the source keeps its plain values. Id and IsAdmin
        // stay readable, and a null Email comes back as an empty string.
        var stored = encryption.EncryptUser(user);
        Assert.Equal("acc-1", user.Account);
        Assert.NotEqual("acc-1", stored.Account);
        Assert.NotEqual("at", stored.AccessToken);
        Assert.Equal((7L, true, string.Empty), (stored.Id, stored.IsAdmin, stored.Email));

        var read = encryption.DecryptUser(stored);
        Assert.Equal(("acc-1", "alice", "rt", "at"), (read.Account, read.Alias, read.RefreshToken, read.AccessToken));
        // Decrypting null gives a user whose Account is empty rather than failing.
        Assert.Equal(string.Empty, encryption.DecryptUser(null).Account);

        // A wrong key and text that is not Base64 both surface as
        // AppCredentialCorruptionException.
        Assert.Throws<AppCredentialCorruptionException>(() => Encryption("other-password").DecryptUser(stored));
        Assert.Throws<AppCredentialCorruptionException>(() => encryption.DecryptValue("not base64!"));
    }

    [Fact]
    public void In_memory_user_takes_local_fields_from_the_db_and_api_fields_from_the_server()
    {
        var inMemory = new InMemoryUser { Account = "acc", Alias = "alice", SyncFolderPath = "/sync", RefreshToken = "rt" };
        var dbUser = new User { Id = 3, Alias = "stale", SyncFolderPath = "/moved", IsTeamFolderSyncEnabled = true, SendUserStatistics = EConsentState.Accepted };

        // Id, SyncFolderPath, IsTeamFolderSyncEnabled and SendUserStatistics come from the
        // database row, while the in-memory Alias wins over the row's stale one.
        inMemory.UpdatePartiallyFromDbUser(dbUser);
        Assert.Equal((3L, "alice", "/moved", true, EConsentState.Accepted),
            (inMemory.Id, inMemory.Alias, inMemory.SyncFolderPath, inMemory.IsTeamFolderSyncEnabled, inMemory.SendUserStatistics));
        // CurrentAliasFolderPath is SyncFolderPath, then users, then Alias; here that is
        // /moved/users/alice.
        Assert.Equal(Path.Combine("/moved", "users", "alice"), inMemory.CurrentAliasFolderPath);
        Assert.Equal("/", inMemory.CurrentApiSyncRootPath);

        // From the server only the Alias is taken. SyncFolderPath stays local, and the empty
        // refresh token leaves the user logged out.
        inMemory.UpdatePartialCurrentUserFromApi(new User { Alias = "bob", Home = "/home", SyncFolderPath = "/ignored", RefreshToken = "" });
        Assert.Equal(("bob", "/moved", false), (inMemory.Alias, inMemory.SyncFolderPath, inMemory.IsLoggedIn));

        var back = new User { AccessToken = "keep" };
        // TakeValuesFrom copies the merged Id, Alias and SyncFolderPath into a row, while the
        // row's own AccessToken survives.
        back.TakeValuesFrom(inMemory);
        Assert.Equal((3L, "bob", "/moved", "keep"), (back.Id, back.Alias, back.SyncFolderPath, back.AccessToken));

        var cache = new UserCache();
        Assert.False(cache.TryGetCurrentUser(out _));
        cache.Add(inMemory);
        // A user set as current without being added first is still the one returned as current.
        cache.SetCurrentUser(new InMemoryUser { Account = "other" });
        Assert.True(cache.TryGetCurrentUser(out var current));
        Assert.Equal("other", current.Account);
    }
    [Fact]
    public void The_user_db_secrets_are_made_once_and_kept_protected_in_the_credential_store()
    {
        // The fake repository keeps credentials by name in this dictionary, so later reads see
        // what was saved.
        var store = new Dictionary<string, IAppCredential>();
        var repository = Fake.Of<IAppCredentialRepository>(new Dictionary<string, object>
        {
            ["FindByName"] = (Func<string, IReadOnlyList<IAppCredential>>)(name => store.TryGetValue(name, out var c) ? new[] { c } : Array.Empty<IAppCredential>()),
            ["Save"] = (Func<IAppCredential, bool>)(c => (store[c.Name] = c) != null)
        });
        // The fake protector applies the same byte-wise XOR in both directions, so Unprotect
        // undoes Protect and the stored bytes differ from the plain ones.
        var protector = Fake.Of<IAppSecretProtector>(new Dictionary<string, object>
        {
            ["Protect"] = (Func<byte[], byte[]>)(b => b.Select(x => (byte)(x ^ 0x5A)).ToArray()),
            ["Unprotect"] = (Func<byte[], byte[]>)(b => b.Select(x => (byte)(x ^ 0x5A)).ToArray())
        });
        var config = Fake.Of<IAppCredentialManagementConfig>(new Dictionary<string, object>
        {
            ["UserDbPasswordCredentialName"] = "App.UserDbPassword", ["UserDbSaltCredentialName"] = "App.UserDbSalt", ["ProxyCredentialsName"] = "App.Proxy"
        });
        var credentials = new AppCredentials(repository, new AppCredentialFactory(), config, new AppSecretGenerator(), new Base64AppSecretEncoder(), protector);

        // The password is created on first read and stored, and the second read returns the same
        // bytes. What is handed out is the protected form: unprotecting it yields the 32 generated
        // bytes, and the stored EncodedSecret is its Base64 text.
        var password = credentials.UserDbPassword;
        Assert.Equal(password, credentials.UserDbPassword);
        Assert.NotEqual(password, credentials.UserDbSalt);
        Assert.Equal(32, protector.Unprotect(password).Length);
        Assert.Equal(Convert.ToBase64String(password), store["App.UserDbPassword"].EncodedSecret);

        // Proxy credentials read as empty strings until set. After that they round-trip, non-ASCII
        // character included, without the plain password appearing in the stored secret.
        Assert.Equal((string.Empty, string.Empty), (credentials.GetProxyUsername(), credentials.GetProxyPassword()));
        credentials.SetProxyCredentials("proxy-user", "pässword");
        Assert.Equal(("proxy-user", "pässword"), (credentials.GetProxyUsername(), credentials.GetProxyPassword()));
        Assert.DoesNotContain("pässword", store["App.Proxy"].EncodedSecret);

        // A repository that never finds a credential and has no Save answer makes reading the salt
        // throw InvalidOperationException.
        var failing = Fake.Of<IAppCredentialRepository>(new Dictionary<string, object>
        {
            ["FindByName"] = (Func<string, IReadOnlyList<IAppCredential>>)(_ => Array.Empty<IAppCredential>())
        });
        Assert.Throws<InvalidOperationException>(() =>
            new AppCredentials(failing, new AppCredentialFactory(), config, new AppSecretGenerator(), new Base64AppSecretEncoder(), protector).UserDbSalt);
    }
}
