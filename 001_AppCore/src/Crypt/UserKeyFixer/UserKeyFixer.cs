/*
 * Copies the key bytes into a new 49-byte array and zero-fills the rest; input longer than 49
 * bytes makes Array.Copy throw.
 */
using System;
namespace App.Core.Crypt.UserKeyFixer;
public class UserKeyFixer : IUserKeyFixer
{
    public byte[] GetFixedUserKeyBytes(byte[] userKeyBytes)
    {
        var fixedUserKey = new byte[49];
        Array.Copy(userKeyBytes, fixedUserKey, userKeyBytes.Length);
        return fixedUserKey;
    }
}
