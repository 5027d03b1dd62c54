/*
 * Declares hashing a file to a string and verifying a file against a given hash.
 */
namespace Updater.Common.Services
{
  public interface IHasher
  {
    bool Verify(string filePath, string hash);
    string Hash(string filePath);
  }
}
