/*
 * Declares a factory that reads the signer certificate from a signed file at a path.
 */
namespace Updater.Common.Adapter
{
  public interface IX509CertificateFactory
  {
    IX509Certificate CreateFromSignedFile(string path);
  }
}
