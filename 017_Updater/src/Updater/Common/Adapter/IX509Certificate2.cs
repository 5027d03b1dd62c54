/*
 * Declares a wrapper that exposes an X509Certificate2 instance and its subject string.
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
