/*
 * Forwards every call unchanged to the wrapped DeriveBytes. Disposing the adapter disposes that
 * instance too, so it must not be used afterwards.
 */
using System.Security.Cryptography;
using Common.Services.HashEncryptionService;

namespace Common.Services.HashEncryption
{
    /// <summary>
    /// IDeriveBytes over a .NET DeriveBytes, which it owns.
    /// </summary>
    public class DeriveBytesAdapter : IDeriveBytes
    {
        private readonly DeriveBytes _deriveBytes;

        public DeriveBytesAdapter(DeriveBytes deriveBytes)
        {
            _deriveBytes = deriveBytes;
        }

        /// <summary>
        /// Successive calls continue the derived byte stream until Reset restarts it.
        /// </summary>
        public byte[] GetBytes(int cb) => _deriveBytes.GetBytes(cb);

        public void Reset() => _deriveBytes.Reset();

        public void Dispose() => _deriveBytes.Dispose();
    }
}
