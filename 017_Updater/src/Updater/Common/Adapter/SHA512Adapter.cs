/*
 * Wraps one SHA512 instance and hashes either byte arrays or the stream inside an IFileStream.
 */
using System.Security.Cryptography;

namespace Updater.Common.Adapter
{
  public class SHA512Adapter : ISHA512
  {
    public SHA512Adapter(SHA512 instance)
    {
      Instance = instance;
    }

    public SHA512 Instance { get; }
    public byte[] ComputeHash(byte[] bytes) => Instance.ComputeHash(bytes);
    /// <summary>
    /// Hashes from the stream's current position to its end.
    /// </summary>
    public byte[] ComputeHash(IFileStream fileStream) => Instance.ComputeHash(fileStream.Instance);
    public void Dispose() => Instance.Dispose();
  }
}
