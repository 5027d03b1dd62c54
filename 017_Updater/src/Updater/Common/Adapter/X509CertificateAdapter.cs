/*
 * Holds an X509Certificate so it can be passed around as IX509Certificate and converted by
 * X509Certificate2Factory.
 */
using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
  public class X509CertificateAdapter : IX509Certificate
  {
    public X509CertificateAdapter(X509Certificate instance)
    {
      Instance = instance;
    }

    public X509Certificate Instance { get; }
  }
}
