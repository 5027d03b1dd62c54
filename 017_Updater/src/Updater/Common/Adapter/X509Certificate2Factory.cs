/*
 * Builds X509Certificate2 wrappers either from a wrapped certificate or from a password-protected
 * file.
 */
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
  public class X509Certificate2Factory : IX509Certificate2Factory
  {
    /// <summary>
    /// Converts the wrapped X509Certificate so that its Subject can be read through
    /// IX509Certificate2.
    /// </summary>
    public IX509Certificate2 New(IX509Certificate certificate) => new X509Certificate2Adapter(new X509Certificate2(certificate.Instance));
    public IX509Certificate2 New(string fileName, SecureString password) => new X509Certificate2Adapter(new X509Certificate2(fileName, password));
  }
}
