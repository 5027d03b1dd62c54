/*
 * Disposable set of credentials. Load returns an ICredentialSet, so calls can be chained, as in
 * set.Load().Any(). foreach works through the public GetEnumerator pattern even though the
 * interface does not extend IEnumerable.
 */
using System;
using System.Collections.Generic;
using Common.Infrastructure;
using IEnumerable = System.Collections.IEnumerable;

namespace Common.WebDav
{
    [NoIocRegistrationRequired]
    public interface ICredentialSet : IDisposable
    {
        ICredentialSet Load();
        bool Any();

        IEnumerable<TResult> Select<TResult>(Func<ICredential, TResult> func);
        IEnumerator<ICredential> GetEnumerator();
    }
}
