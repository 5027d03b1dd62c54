/*
 * Exposes an X509Certificate through Instance for code that works with certificates.
 */
using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
    public interface IX509Certificate
    {
        X509Certificate Instance { get; }
    }
}
