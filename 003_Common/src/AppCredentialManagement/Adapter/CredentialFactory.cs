/*
 * Builds an unsaved CredentialAdapter from the given values; nothing touches the store until Load,
 * Save or Delete is called.
 */
namespace Common.AppCredentialManagement.Adapter
{
    public class CredentialFactory : ICredentialFactory
    {
        public ICredential Create(string target, string username, string password, CredentialType type, PersistenceType persistenceType)
        {
            return new CredentialAdapter { Target = target, Username = username, Password = password, Type = type, PersistenceType = persistenceType };
        }
    }
}
