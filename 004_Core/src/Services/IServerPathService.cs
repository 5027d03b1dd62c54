/*
 * Splits a remote file path into its directory path and its file name.
 */
namespace Core.Services
{
    public interface IServerPathService
    {
        string GetRemoteDirectoryPath(string remoteFilePath);
        string GetFileName(string filePath);
    }
}
