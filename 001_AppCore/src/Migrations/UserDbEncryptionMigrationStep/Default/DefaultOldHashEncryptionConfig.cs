/*
 * Supplies the older user database encryption parameters: the same sizes and iteration count as
 * the newer config, but with password and salt fixed as UTF-8 bytes of constant strings.
 */
using Common.Services.HashEncryptionService;
using System.Text;

namespace App.Core.Migrations.UserDbEncryptionMigrationStep.Default
{
    public class DefaultOldHashEncryptionConfig : IHashEncryptionAlgorithmConfig, IHashEncryptionDeriveBytesConfig
    {
        public int KeyCb { get; } = 32;
        public int IvCb { get; } = 16;
        public byte[] Password { get; } = Encoding.UTF8.GetBytes("<OLD_USER_DB_PASSWORD>");
        public byte[] Salt { get; } = Encoding.UTF8.GetBytes("<OLD_USER_DB_SALT>");
        public int Iterations { get; } = 10_000;
    }
}
