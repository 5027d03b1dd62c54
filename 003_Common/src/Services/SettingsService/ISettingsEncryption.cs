namespace Common.Services.SettingsService
{
    /// <summary>
    /// Encrypts and decrypts the proxy password as strings.
    /// </summary>
    public interface ISettingsEncryption
    {
        string EncryptProxyPassword(string proxyPassword);
        string DecryptProxyPassword(string proxyPassword);
    }
}
