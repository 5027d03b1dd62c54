/*
 * Result of encrypting a directory name: its names and overflow data.
 */
namespace Crypt
{
    public interface IDirName
    {
        string DirectoryName { get; }
        string KeyFileName { get; }
        string OverflowFileName { get; }
        byte[] OverflowData { get; }
    }
}
