/*
 * Sizes of the key and the IV, given as counts of bytes.
 */
namespace Common.Services.HashEncryptionService
{
    public interface IHashEncryptionAlgorithmConfig
    {
        int KeyCb { get; }
        int IvCb { get; }
    }
}
