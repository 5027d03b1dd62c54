/*
 * Password, salt and iteration count used for key derivation.
 */
namespace Common.Services.HashEncryptionService
{
    public interface IHashEncryptionDeriveBytesConfig
    {
        byte[] Password { get; }
        byte[] Salt { get; }
        int Iterations { get; }
    }
}
