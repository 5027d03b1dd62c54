/*
 * Build attempts a chain for an X509Certificate2 and returns true or false. ChainStatus then lists
 * the problems it found.
 */
using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
    public interface IX509ChainAdapter
    {
        X509ChainStatus[] ChainStatus { get; }
        bool Build(X509Certificate2 certificate);
    }
}
