/*
 * Creates an ICredential from target, username, password, credential type and persistence type.
 */
using System.Security;

namespace Common.AppCredentialManagement.Adapter
{
    public interface ICredentialFactory
    {
        ICredential Create(string target, string username, string password, CredentialType type, PersistenceType persistenceType);
    }
}
