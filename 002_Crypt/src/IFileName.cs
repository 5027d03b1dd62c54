/*
 * Result of encrypting a file name: its names and overflow data.
 */
namespace Crypt
{
    public interface IFileName
    {
        string EncryptedFileName { get; }
        string KeyFileName { get; }
        string OverflowFileName { get; }
        byte[] OverflowData { get; }
    }
}
