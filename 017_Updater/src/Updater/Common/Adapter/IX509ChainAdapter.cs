/*
 * Declares building an X509 chain for a certificate and exposing the resulting chain status
 * entries.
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
