/*
 * Builds X509Certificate2 wrappers either from an existing certificate or from a certificate file
 * protected by a SecureString password.
 */
using System.Security;

namespace Updater.Common.Adapter
{
    public interface IX509Certificate2Factory
    {
        IX509Certificate2 New(IX509Certificate certificate);
        IX509Certificate2 New(string fileName, SecureString password);
    }
}
