using Common.Infrastructure;

namespace Common.AppCredentialManagement.Adapter
{
    /// <summary>
    /// Enumerable set of credentials that must be disposed.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface ICredentialSet : System.Collections.Generic.IEnumerable<ICredential>, System.IDisposable
    {
        /// <summary>
        /// Fills the set and returns it.
        /// </summary>
        ICredentialSet Load();
    }

    public interface ICredentialSetFactory
    {
        /// <summary>
        ///     Creates an adapter object for access to a set of generic credentials stored in the
        ///     Windows Credential Manger.
        /// </summary>
        /// <returns></returns>
        ICredentialSet Create();

        /// <summary>
        ///     Creates an adapter object for access to a filtered set of generic credentials stored
        ///     in the Windows Credential Manger.
        /// </summary>
        /// <param name="target">
        ///     A wildcard specifying a filter. In most applications this is simply a string that
        ///     is the common prefix of all target names for a given app. This method will search the
        ///     Windows Credential Manger for all generic credentials where the target name matches
        ///     this filter and return them in the credential set collection.
        /// </param>
        /// <returns></returns>
        ICredentialSet Create(string target);
    }
}
