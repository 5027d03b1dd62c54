// Stands in for the CredentialManagement library (a wrapper around the Windows Credential
// Manager's CredRead/CredWrite/CredDelete/CredEnumerate), which the package registry does not
// serve. Only the members 008's WebDav adapters call, kept in the Windows Credential Manager
// through Meziantou.Framework.Win32.CredentialManager on Windows, elsewhere through the Windows
// host stand-in (stubs/WindowsHost).
using System.Security;
using Meziantou.Framework.Win32;

namespace CredentialManagement;

public enum CredentialType { None = 0, Generic = 1, DomainPassword = 2, DomainCertificate = 3, DomainVisiblePassword = 4 }

public enum PersistanceType { Session = 1, LocalComputer = 2, Enterprise = 3 }

public class Credential : IDisposable
{
    public string Target { get; set; }
    public string Username { get; set; }
    private SecureString _password = new();

    /// <summary>As the library's: a copy is handed out and a copy kept, so disposing either side leaves the other.</summary>
    public SecureString SecurePassword
    {
        get => _password.Copy();
        set
        {
            _password.Dispose();
            _password = value == null ? new SecureString() : value.Copy();
        }
    }
    public CredentialType Type { get; set; } = CredentialType.Generic;
    public PersistanceType PersistanceType { get; set; } = PersistanceType.Session;

    /// <summary>False when the store holds no entry for Target.</summary>
    public bool Load()
    {
        var credential = OperatingSystem.IsWindows()
            ? CredentialManager.ReadCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type)
            : WindowsHost.CredentialManager.ReadCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type);
        if (credential == null)
        {
            return false;
        }
        Username = credential.UserName;
        SecurePassword = new System.Net.NetworkCredential(string.Empty, credential.Password).SecurePassword;
        return true;
    }

    public bool Save()
    {
        var password = SecurePassword == null ? string.Empty : new System.Net.NetworkCredential(string.Empty, SecurePassword).Password;
        if (OperatingSystem.IsWindows())
        {
            CredentialManager.WriteCredential(Target, Username, password, (CredentialPersistence)PersistanceType, (Meziantou.Framework.Win32.CredentialType)Type);
        }
        else
        {
            WindowsHost.CredentialManager.WriteCredential(Target, Username, password, (CredentialPersistence)PersistanceType, (Meziantou.Framework.Win32.CredentialType)Type);
        }
        return true;
    }

    public bool Delete() => OperatingSystem.IsWindows()
        ? CredentialManager.TryDeleteCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type)
        : WindowsHost.CredentialManager.TryDeleteCredential(Target, (Meziantou.Framework.Win32.CredentialType)Type);

    public void Dispose() => _password.Dispose();
}

/// <summary>The stored credentials whose target matches the filter (wildcards allowed).</summary>
public class CredentialSet : List<Credential>, IDisposable
{
    public CredentialSet(string target) => Target = target;

    public string Target { get; }

    public CredentialSet Load()
    {
        AddRange((OperatingSystem.IsWindows() ? CredentialManager.EnumerateCredentials(Target) : WindowsHost.CredentialManager.EnumerateCredentials(Target)).Select(c => new Credential
        {
            Target = c.ApplicationName,
            Username = c.UserName,
            SecurePassword = new System.Net.NetworkCredential(string.Empty, c.Password).SecurePassword,
            Type = (CredentialType)c.CredentialType,
        }));
        return this;
    }

    public void Dispose() => ForEach(c => c.Dispose());
}
