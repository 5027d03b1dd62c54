/*
 * Wraps a disposable SHA512 hasher that hashes either a byte array or an open IFileStream.
 */
using System;
using System.Security.Cryptography;

namespace Updater.Common.Adapter
{
    public interface ISHA512 : IDisposable
    {
        SHA512 Instance { get; }
        byte[] ComputeHash(byte[] bytes);
        byte[] ComputeHash(IFileStream fileStream);
    }
}
