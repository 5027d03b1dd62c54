/*
 * Wraps an X509Certificate2 and returns its subject distinguished name as a string.
 */
using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
    public interface IX509Certificate2
    {
        X509Certificate2 Instance { get; }
        string Subject();
    }
}
