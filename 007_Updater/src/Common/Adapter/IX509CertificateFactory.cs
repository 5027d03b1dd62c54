/*
 * Reads the signing certificate from the signed file at the given path.
 */
namespace Updater.Common.Adapter
{
    public interface IX509CertificateFactory
    {
        IX509Certificate CreateFromSignedFile(string path);
    }
}
