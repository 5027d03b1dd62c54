using Common.DB.Models;
using Crypt;

namespace Core.Crypt
{
    /// <summary>
    /// Encrypts a container with a Crypt.key
    /// </summary>
    public interface IContainerEncryptor
    {
        /// <summary>
        /// Returns the random name under which an encrypted container is stored.
        /// </summary>
        string GetRandomizedName();
        byte[] EncryptContainerKey(global::Crypt.ContentKey containerKey, string plainName, string randomName);
        string GetContainerKeyName();
    }
}
