/*
 * Builds an algorithm whose key material comes from the given IDeriveBytes.
 */
namespace Common.Services.HashEncryptionService
{
    public interface IHashEncryptionAlgorithmFactory
    {
        IHashEncryptionAlgorithm Create(IDeriveBytes deriveBytes);
    }
}
