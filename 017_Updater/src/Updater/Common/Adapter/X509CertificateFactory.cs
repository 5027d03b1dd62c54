using System.Security.Cryptography.X509Certificates;

namespace Updater.Common.Adapter
{
  public class X509CertificateFactory : IX509CertificateFactory
  {
    /// <summary>
    /// Reads the Authenticode signer certificate of a signed file; an unsigned file throws.
    /// </summary>
    public IX509Certificate CreateFromSignedFile(string path) => new X509CertificateAdapter(X509Certificate.CreateFromSignedFile(path));
  }
}
