/*
 * Lists stored credentials. CredentialSetAdapter enumerates the store with an optional target
 * filter, keeps only Generic entries and wraps each one as a CredentialAdapter. Load must run
 * before enumeration, since the list starts empty, and Dispose disposes every loaded credential.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Meziantou.Framework.Win32;

namespace Common.AppCredentialManagement.Adapter
{
    public class CredentialSetFactory : ICredentialSetFactory
    {
        /// <summary>
        /// A null target means no filter.
        /// </summary>
        public ICredentialSet Create() => new CredentialSetAdapter(null);

        public ICredentialSet Create(string target) => new CredentialSetAdapter(target);
    }

    /// <summary>
    /// The generic credentials whose target matches the filter (all of them without one).
    /// </summary>
    public class CredentialSetAdapter : ICredentialSet
    {
        private readonly string _target;
        private readonly List<ICredential> _credentials = new List<ICredential>();

        public CredentialSetAdapter(string target)
        {
            _target = target;
        }

        public ICredentialSet Load()
        {
            // Cleared first so that a repeated Load replaces the list instead of adding
            // duplicates.
            _credentials.Clear();
            // The loaded adapters take their default Type and PersistenceType, not the stored
            // persistence.
            _credentials.AddRange((OperatingSystem.IsWindows() ? CredentialManager.EnumerateCredentials(_target) : WindowsHost.CredentialManager.EnumerateCredentials(_target))
                .Where(c => c.CredentialType == Meziantou.Framework.Win32.CredentialType.Generic)
                .Select(c => new CredentialAdapter { Target = c.ApplicationName, Username = c.UserName, Password = c.Password }));
            return this;
        }

        public IEnumerator<ICredential> GetEnumerator() => _credentials.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
            _credentials.ForEach(c => c.Dispose());
            _credentials.Clear();
        }
    }
}
