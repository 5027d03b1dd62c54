using System;
using System.Text;

namespace Common.DB.Encryption
{
    /// <summary>
    /// Plain values are UTF-8 text, encrypted values are stored as Base64.
    /// </summary>
    public class Base64UserEncryptionEncoding : IUserEncryptionEncoding
    {
        public byte[] DecodeBeforeEncryption(string value) => Encoding.UTF8.GetBytes(value);

        public string EncodeAfterEncryption(byte[] value) => Convert.ToBase64String(value);

        public byte[] DecodeBeforeDecryption(string value) => Convert.FromBase64String(value);

        public string EncodeAfterDecryption(byte[] value) => Encoding.UTF8.GetString(value);
    }
}
