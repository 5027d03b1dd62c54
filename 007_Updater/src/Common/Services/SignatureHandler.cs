/*
 * Presents ISignatureService by forwarding both signing and verification to an inner
 * SignatureService.
 */
using System.Xml.Serialization;
using Updater.Common.Adapter;
using Updater.Common.Logging;

namespace Updater.Common.Services
{
	public class SignatureHandler : ISignatureService
	{
        private readonly ISignatureService _signatureService;

	    public SignatureHandler(ISignatureSubjectValidator signatureSubjectValidator, IX509ChainFactory chainFactory, ILogger logger)
	    {
	        // Builds its own SignatureService from the injected validator, chain factory and
	        // logger instead of receiving one, so every call here reaches that instance.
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
