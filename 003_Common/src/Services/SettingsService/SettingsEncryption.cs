using System;
using System.Text;
using Common.Adapter;

namespace Common.Services.SettingsService
{
    /// <summary>
    /// The proxy password as Base64 of its DPAPI-protected UTF-8 bytes, for the current Windows
    /// user.
    /// </summary>
    public class SettingsEncryption : ISettingsEncryption
    {
        private readonly IProtectedData _protectedData;

        public SettingsEncryption(IProtectedData protectedData)
        {
            _protectedData = protectedData;
        }

        public string EncryptProxyPassword(string proxyPassword) =>
            Convert.ToBase64String(_protectedData.Protect(Encoding.UTF8.GetBytes(proxyPassword), null, DataProtectionScope.CurrentUser));

        public string DecryptProxyPassword(string proxyPassword) =>
            Encoding.UTF8.GetString(_protectedData.Unprotect(Convert.FromBase64String(proxyPassword), null, DataProtectionScope.CurrentUser));
    }
}
