/*
 * Signs XML files and verifies signed XML strings using enveloped RSA-SHA512 XML signatures. The
 * constructor registers RSAPKCS1SHA512SignatureDescription so SignedXml can resolve the SHA-512
 * signature URI. SignXmlFile loads a password-protected certificate, signs the whole document and
 * appends the signature to the root element. VerifyXmlString accepts a document only when the
 * signature, the certificate chain and the certificate's CN all pass.
 */
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;
using Updater.Common.Adapter;
using Updater.Common.Logging;

namespace Updater.Common.Services
{
    internal sealed class SignatureService : ISignatureService
    {
        private const string XmlDsigRsaSha512 = "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512";
        private const string XmlEncSha512 = "http://www.w3.org/2001/04/xmlenc#sha512";
        private readonly ISignatureSubjectValidator _signatureSubjectValidator;
        private readonly IX509ChainFactory _chainFactory;
        private readonly ILogger _logger;

        public SignatureService(ISignatureSubjectValidator signatureSubjectValidator, IX509ChainFactory chainFactory,
            ILogger logger)
        {
            _signatureSubjectValidator = signatureSubjectValidator;
            _logger = logger;
            _chainFactory = chainFactory;
            // The registration happens in each constructor call, before either method builds a
            // SignedXml.
            CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA512SignatureDescription), XmlDsigRsaSha512);
        }

        public void SignXmlFile(string filePath, string certificatePath, string password)
        {
            // The plain password is copied character by character into a SecureString for the
            // certificate constructor.
            SecureString securePassword = password.Aggregate(new SecureString(),
                (secureString, character) =>
                {
                    secureString.AppendChar(character);
                    return secureString;
                });
            
            var certificate = new X509Certificate2(certificatePath, securePassword, X509KeyStorageFlags.Exportable);

            // The private key is exported as XML, which needs the Exportable flag above. It is
            // then imported into a non-persisted RSA provider, and that provider is the key used
            // for signing.
            var xmlPrivateKey = certificate.PrivateKey.ToXmlString(true);
            var privateKey = new RSACryptoServiceProvider(new CspParameters(24)) {PersistKeyInCsp = false};
            privateKey.FromXmlString(xmlPrivateKey);

            var transform = new XmlDsigEnvelopedSignatureTransform();

            var doc = new XmlDocument {PreserveWhitespace = true, XmlResolver = null};
            doc.Load(filePath);

            var signedXml = new SignedXml(doc) {SigningKey = certificate.PrivateKey};

            signedXml.SigningKey = privateKey;
            signedXml.SignedInfo.SignatureMethod = XmlDsigRsaSha512;

            var reference = new Reference {Uri = ""};
            // The enveloped transform leaves the signature element itself out of the digest,
            // because the signature is later appended inside the signed document.
            reference.AddTransform(transform);
            reference.DigestMethod = XmlEncSha512;
            signedXml.AddReference(reference);

            var keyInfo = new KeyInfo();
            // Embedding the signing certificate lets VerifyXmlString read it back from KeyInfo.
            keyInfo.AddClause(new KeyInfoX509Data(certificate));
            signedXml.KeyInfo = keyInfo;

            signedXml.ComputeSignature();

            XmlElement xmlDigitalSignature = signedXml.GetXml();
            doc.DocumentElement?.AppendChild(doc.ImportNode(xmlDigitalSignature, true));

            // If the loaded file had an XML declaration, it is dropped before the file is
            // overwritten.
            if (doc.FirstChild is XmlDeclaration)
            {
                doc.RemoveChild(doc.FirstChild);
            }

            doc.Save(filePath);
        }

        public bool VerifyXmlString(string xml)
        {
            var xmlDoc = new XmlDocument {PreserveWhitespace = true, XmlResolver = null};
            xmlDoc.LoadXml(xml);

            var signedXml = new SignedXml(xmlDoc);
            // The first element named Signature is used; if none exists, nodeList[0] is null and
            // LoadXml throws.
            XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Signature");
            signedXml.LoadXml((XmlElement) nodeList[0]);

            // The certificate comes from the document's own KeyInfo, so the chain and subject
            // checks decide whether it is acceptable.
            var certificate = signedXml.KeyInfo.OfType<KeyInfoX509Data>().First().Certificates[0] as X509Certificate2;
            if (certificate == null)
            {
                return false;
            }

            string subject = certificate.Subject;

            IX509ChainAdapter chain = _chainFactory.New();

            // With verifySignatureOnly set to true, this checks only the signature against the
            // certificate's key; the certificate's validity is left to the chain build.
            bool isSignatureValid = signedXml.CheckSignature(certificate, true);
            bool isChainValid = chain.Build(certificate); // Validate that the certificate is valid (not expired)
            bool isSubjectValid = _signatureSubjectValidator.Validate(subject);

            // A failed chain returns false whatever the other checks gave, after each chain status
            // is logged.
            if (isChainValid)
            {
                return isSignatureValid && isSubjectValid;
            }

            foreach (X509ChainStatus chainStatus in chain.ChainStatus)
            {
                _logger.Error($"Error building Trust Chain: {chainStatus.StatusInformation}");
            }

            return false;
        }
    }
}
