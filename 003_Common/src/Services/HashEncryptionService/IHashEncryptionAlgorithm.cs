/*
 * Disposable algorithm that creates ICryptoTransform objects for encrypting and decrypting. The
 * factory builds it from an IDeriveBytes.
 */
using System;
using System.Security.Cryptography;
using Common.Infrastructure;

namespace Common.Services.HashEncryptionService
{
    [NoIocRegistrationRequired]
    public interface IHashEncryptionAlgorithm : IDisposable
    {
        ICryptoTransform CreateEncryptor();
        ICryptoTransform CreateDecryptor();
    }
}
