using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;

namespace Updater.Common.Services.Extensions
{
  /// <summary>
  /// Signs an XML document with an enveloped XML-DSig signature over the whole document, and
  /// verifies such a signature with a given key. Sign removes earlier signatures first. That keeps
  /// exactly one signature, which is what Verify requires.
  /// </summary>
  static class XmlDocumentExtension
  {
    internal static void Sign(this XmlDocument document, AsymmetricAlgorithm signatureKey)
    {
      if (document.DocumentElement == null)
      {
        throw new ArgumentNullException("document", "Given XML document has no root element.");
      }

      XmlElement rootElement = document.DocumentElement;
      XmlNodeList existingSignatures = document.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#");
      // The node list is live, so each removal lowers Count, and the loop ends once no signature
      // remains.
      while (existingSignatures.Count > 0)
      {
        rootElement.RemoveChild(existingSignatures[0]);
      }

      // including transform to get whole document can only be used with detached signature
      // (see https://learn.microsoft.com/en-us/dotnet/standard/security/how-to-sign-xml-documents-with-digital-signatures )
      var signedXml = new SignedXml(document) {
        SigningKey = signatureKey,
        SignedInfo = { CanonicalizationMethod = SignedXml.XmlDsigCanonicalizationUrl }
      };
      // An empty URI references the whole containing document.
      var reference = new Reference(string.Empty);
      // The enveloped transform leaves the Signature element out of the digest, so appending it
      // below does not change what was signed.
      var envelopedSignatureTransform = new XmlDsigEnvelopedSignatureTransform(false);
      reference.AddTransform(envelopedSignatureTransform);
      signedXml.AddReference(reference);

      signedXml.ComputeSignature();

      XmlElement signatureElement = signedXml.GetXml();
      rootElement.AppendChild(document.ImportNode(signatureElement, true));
    }

    internal static bool Verify(this XmlDocument document, AsymmetricAlgorithm signatureKey)
    {
      var signedXml = new SignedXml(document);

      var nodeList = document.GetElementsByTagName("Signature", "http://www.w3.org/2000/09/xmldsig#");
      // A document with no signature, or with more than one, counts as unverified instead of one
      // being picked.
      if (nodeList.Count != 1)
      {
        return false;
      }

      signedXml.LoadXml((XmlElement) nodeList[0]);
      return signedXml.CheckSignature(signatureKey);
    }
  }
}
