/*
 * Decides whether a signed file's certificate is acceptable. It reads the signer certificate from
 * the file and wraps it. It then requires both a successfully built certificate chain and a
 * subject CN that matches the configuration. Any exception along the way yields false.
 */
using System;
using Updater.Common.Adapter;

namespace Updater.Common.Services
{
    public class SignatureValidator : ISignatureValidator
    {
        private readonly ISignatureSubjectValidator _signatureSubjectValidator;
        private readonly IX509CertificateFactory _x509CertificateFactory;
        private readonly IX509Certificate2Factory _x509Certificate2Factory;
        private readonly IX509ChainFactory _x509ChainFactory;

        public SignatureValidator(ISignatureSubjectValidator signatureSubjectValidator,
            IX509CertificateFactory x509CertificateFactory, IX509Certificate2Factory x509Certificate2Factory,
            IX509ChainFactory x509ChainFactory)
        {
            _signatureSubjectValidator = signatureSubjectValidator;
            _x509CertificateFactory = x509CertificateFactory;
            _x509Certificate2Factory = x509Certificate2Factory;
            _x509ChainFactory = x509ChainFactory;
        }

        public bool Validate(string path)
        {
            try
            {
                IX509Certificate x509Certificate = _x509CertificateFactory.CreateFromSignedFile(path);
                IX509Certificate2 certificate2 = _x509Certificate2Factory.New(x509Certificate);
                // The subject check runs only when the chain builds, because && short-circuits.
                return _x509ChainFactory.New().Build(certificate2.Instance) &&
                       _signatureSubjectValidator.Validate(certificate2.Subject());
            }
            catch (Exception)
            {
                // Errors from reading, wrapping or chain building all map to false instead of
                // propagating.
                return false;
            }
        }
    }
}
