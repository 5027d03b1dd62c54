/*
 * Pairs a user name with a password held as a SecureString; both are fixed at construction.
 */
using System.Security;

namespace Common.PasswordManagement
{
    public class Credential
    {
        public string User { get; }
        public SecureString Password { get; }

        public Credential(string user, SecureString password)
        {
            User = user;
            Password = password;
        }
    }
}
