/*
 * Maps user key bytes to a corrected byte array.
 */
namespace App.Core.Crypt.UserKeyFixer
{
    public interface IUserKeyFixer
    {
        byte[] GetFixedUserKeyBytes(byte[] userKeyBytes);
    }
}
