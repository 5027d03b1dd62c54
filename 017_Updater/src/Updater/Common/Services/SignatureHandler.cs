/*
 * Public wrapper around the internal SignatureService. It builds its own instance from the
 * injected validator, chain factory and logger, and forwards the signing and verification calls
 * unchanged.
 */
using Updater.Common.Adapter;
using Updater.Common.Logging;

namespace Updater.Common.Services
{
    public class SignatureHandler : ISignatureService
    {
        private readonly ISignatureService _signatureService;

        public SignatureHandler(ISignatureSubjectValidator signatureSubjectValidator, IX509ChainFactory chainFactory, ILogger logger)
        {
            // Building the inner service also registers the SHA-512 signature description with
            // CryptoConfig.
            _signatureService = new SignatureService(signatureSubjectValidator, chainFactory, logger);
        }

        public void SignXmlFile(string filePath, string certificatePath, string password)
        {
            _signatureService.SignXmlFile(filePath, certificatePath, password);
        }
        
        public bool VerifyXmlString(string xml)
        {
            return _signatureService.VerifyXmlString(xml);
        }
    }
}
