/*
 * Describes RSA PKCS#1 v1.5 signatures over SHA-512 so the crypto configuration can build signers
 * and verifiers for that algorithm. SignatureService registers this type with CryptoConfig under
 * the rsa-sha512 XML signature URI. SignedXml then resolves it when signing or checking with that
 * method.
 */
using System;
using System.Security.Cryptography;

namespace Updater.Common.Services
{
    public sealed class RSAPKCS1SHA512SignatureDescription : SignatureDescription
    {
        public RSAPKCS1SHA512SignatureDescription()
        {
            KeyAlgorithm = typeof (RSACryptoServiceProvider).FullName;
            DigestAlgorithm = typeof (SHA512CryptoServiceProvider).FullName;
            FormatterAlgorithm = typeof (RSAPKCS1SignatureFormatter).FullName;
            DeformatterAlgorithm = typeof (RSAPKCS1SignatureDeformatter).FullName;
        }

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
        {
            // Both factory methods reject a null key and fix the hash algorithm to SHA512 on the
            // object they return.
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            var item = new RSAPKCS1SignatureDeformatter(key);
            item.SetHashAlgorithm("SHA512");
            return item;
        }

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            var item = new RSAPKCS1SignatureFormatter(key);
            item.SetHashAlgorithm("SHA512");
            return item;
        }
    }
}
