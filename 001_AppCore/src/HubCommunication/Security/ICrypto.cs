/*
 * Provides string-to-string Encrypt and Decrypt. WrapUxStartup is awaitable and takes the callback
 * shape that IUxStart.CreateCallback returns.
 */
namespace App.Core.HubCommunication.Security
{
    public interface ICrypto
    {
        Task WrapUxStartup(Func<string, Task<string>> uiStartFunction);
        string Encrypt(string plainMessage);
        string Decrypt(string encryptedMessage);
    }
}
