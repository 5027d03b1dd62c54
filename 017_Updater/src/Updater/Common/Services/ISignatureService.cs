/*
 * Declares signing an XML file with a password-protected certificate and verifying signed XML
 * text.
 */
namespace Updater.Common.Services
{
  public interface ISignatureService
  {
    void SignXmlFile(string filePath, string certificatePath, string password);
    bool VerifyXmlString(string xml);
  }
}
