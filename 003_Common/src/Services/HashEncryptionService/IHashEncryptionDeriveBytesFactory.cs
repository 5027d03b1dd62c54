/*
 * Each call returns an IDeriveBytes, which is IDisposable.
 */
namespace Common.Services.HashEncryptionService
{
    public interface IHashEncryptionDeriveBytesFactory
    {
        IDeriveBytes Create();
    }
}
