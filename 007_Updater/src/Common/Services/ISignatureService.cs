/*
 * Signs an XML file with a password-protected certificate, and checks whether a signed XML string
 * verifies.
 */
namespace Updater.Common.Services
{
    public interface ISignatureService
    {
        void SignXmlFile(string filePath, string certificatePath, string password);
        bool VerifyXmlString(string xml);
    }
}
