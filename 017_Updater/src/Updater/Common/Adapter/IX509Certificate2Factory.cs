/*
 * Declares building an X509Certificate2 wrapper from an existing certificate, or from a file with
 * a SecureString password.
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
