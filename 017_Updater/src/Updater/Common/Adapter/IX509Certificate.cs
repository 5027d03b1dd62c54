/*
 * Declares a wrapper that exposes an underlying X509Certificate instance.
 */
using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
  public interface IX509Certificate
  {
    X509Certificate Instance { get; }
  }
}
