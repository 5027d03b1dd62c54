/*
 * Declares a disposable SHA-512 hasher over byte arrays or file streams that exposes its SHA512
 * instance.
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
