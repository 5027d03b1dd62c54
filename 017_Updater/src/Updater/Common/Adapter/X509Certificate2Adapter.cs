/*
 * Wraps an X509Certificate2 and exposes its Subject, the distinguished name of the certificate
 * holder.
 */
using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
  public class X509Certificate2Adapter : IX509Certificate2
  {
    public X509Certificate2Adapter(X509Certificate2 instance)
    {
      Instance = instance;
    }

    public X509Certificate2 Instance { get; }

    public string Subject() => Instance.Subject;
  }
}
