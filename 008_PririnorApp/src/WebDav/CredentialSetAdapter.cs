/*
 * Wraps a CredentialManagement.CredentialSet for one target behind ICredentialSet, and hands each
 * stored credential out as a CredentialAdapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.WebDav;

namespace Pririnor.App.WebDav
{
    public class CredentialSetAdapter : ICredentialSet, IDisposable
    {
        public CredentialSetAdapter(string target)
        {
            this._instance = new CredentialManagement.CredentialSet(target);
        }

        private CredentialManagement.CredentialSet _instance;

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this._instance.Dispose();
            }
        }

        public ICredentialSet Load()
        {
            // Load's result replaces the wrapped set, so later calls to Any, Select, enumeration
            // and Dispose all act on the loaded set. Returning this lets calls chain, as in new
            // CredentialSetAdapter(t).Load().Any().
            this._instance = this._instance.Load();

            return this;
        }

        public bool Any()
        {
            return this._instance.Any();
        }

        public IEnumerable<TResult> Select<TResult>(Func<ICredential, TResult> func)
        {
            return this._instance.Select(credential => new CredentialAdapter(credential)).Select<ICredential, TResult>(func);
        }

        public IEnumerator<ICredential> GetEnumerator()
        {
            // The adapters are created lazily, and each enumeration builds new ones around the
            // same underlying credentials.
            IEnumerator<ICredential> it = this._instance.Select(credential => new CredentialAdapter(credential)).GetEnumerator();
            return it;
        }
    }
}
