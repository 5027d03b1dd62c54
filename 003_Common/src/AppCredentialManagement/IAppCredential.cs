/*
 * Application credential made of name, username and encoded secret; the factory builds one from
 * those three strings.
 */
using Common.Infrastructure;

namespace Common.AppCredentialManagement
{
    [NoIocRegistrationRequired]
    public interface IAppCredential
    {
        string Name { get; }
        string Username { get; }
        string EncodedSecret { get; }
    }

    public interface IAppCredentialFactory
    {
        IAppCredential Create(string name, string username, string encodedSecret);
    }
}
