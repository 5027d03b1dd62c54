/*
 * Derives a tracking id from the user's account. It hashes with SHA-256 the UTF-8 bytes of the
 * account followed by a fixed salt, giving 64 lowercase hex characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Common.UserManagement;

namespace App.Core.HubCommunication.Login;

public class UserTrackingId : IUserTrackingId
{
    private const string Salt = "TRACKING_SALT_PLACEHOLDER";
    public string Hashed(InMemoryUser user)
    {
        var sha256 = SHA256.Create();
        var value = user.Account + Salt;
        byte[] inputBytes = Encoding.UTF8.GetBytes(value);
        byte[] hashBytes = sha256.ComputeHash(inputBytes);
        // ToHexString yields uppercase, and ToLowerInvariant makes the case independent of
        // culture. The same account always maps to the same id.
        var hashedValue = Convert.ToHexString(hashBytes).ToLowerInvariant();
        return hashedValue;
    }
}
