/*
 * Encrypts and decrypts single string values or whole User records; IUserEncryptionEncoding
 * declares the string and byte conversions for each side of encryption and decryption.
 */
using Common.Infrastructure;
using Common.DB.Models;

namespace Common.DB.Encryption
{
    public interface IUserEncryption
    {
        string EncryptValue(string value);
        string DecryptValue(string value);
        User EncryptUser(User user);
        User DecryptUser(User user);
    }
    
    [NoIocRegistrationRequired]
    public interface IUserEncryptionEncoding
    {
        byte[] DecodeBeforeEncryption(string value);
        string EncodeAfterEncryption(byte[] value);
        byte[] DecodeBeforeDecryption(string value);
        string EncodeAfterDecryption(byte[] value);
    }
}
