// Stands in for the Windows Credential Manager (advapi32 CredRead/CredWrite/CredDelete/
// CredEnumerate, as Meziantou.Framework.Win32.CredentialManager calls them): the generic
// credentials of the user, kept in credentials.json of the host's data folder.
using Meziantou.Framework.Win32;

namespace WindowsHost;

public static class CredentialManager
{
    private const string FileName = "credentials.json";

    public class Entry
    {
        public CredentialType Type { get; set; }
        public string Target { get; set; } = "";
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Comment { get; set; }
        public CredentialPersistence Persistence { get; set; }
    }

    /// <summary>The credential of that target and type, or null when the store holds none.</summary>
    public static Credential ReadCredential(string applicationName, CredentialType credentialType)
    {
        var entry = HostData.Locked(() => HostData.Read(FileName, new List<Entry>())).Find(e => Matches(e, applicationName, credentialType));
        return entry == null ? null : ToCredential(entry);
    }

    /// <summary>Creates the credential or replaces the one of that target and type.</summary>
    public static void WriteCredential(string applicationName, string userName, string secret, CredentialPersistence persistence, CredentialType credentialType)
    {
        ArgumentNullException.ThrowIfNull(applicationName);
        HostData.Locked(() =>
        {
            var entries = HostData.Read(FileName, new List<Entry>());
            entries.RemoveAll(e => Matches(e, applicationName, credentialType));
            entries.Add(new Entry { Type = credentialType, Target = applicationName, UserName = userName, Password = secret, Persistence = persistence });
            HostData.Write(FileName, entries);
            return true;
        });
    }

    /// <summary>False when the store held no such credential.</summary>
    public static bool TryDeleteCredential(string applicationName, CredentialType credentialType) =>
        HostData.Locked(() =>
        {
            var entries = HostData.Read(FileName, new List<Entry>());
            if (entries.RemoveAll(e => Matches(e, applicationName, credentialType)) == 0)
            {
                return false;
            }
            HostData.Write(FileName, entries);
            return true;
        });

    /// <summary>
    /// The credentials whose target matches the filter: all of them for null, else a name that
    /// may end with '*' to match every target that starts with what comes before it.
    /// </summary>
    public static IReadOnlyList<Credential> EnumerateCredentials(string filter) =>
        HostData.Locked(() => HostData.Read(FileName, new List<Entry>()))
            .Where(e => filter == null
                || (filter.EndsWith('*') ? e.Target.StartsWith(filter[..^1], StringComparison.OrdinalIgnoreCase)
                                         : string.Equals(e.Target, filter, StringComparison.OrdinalIgnoreCase)))
            .Select(ToCredential)
            .ToList();

    private static bool Matches(Entry entry, string target, CredentialType type) =>
        entry.Type == type && string.Equals(entry.Target, target, StringComparison.OrdinalIgnoreCase);

    private static Credential ToCredential(Entry entry) => new(entry.Type, entry.Target, entry.UserName, entry.Password, entry.Comment);
}
