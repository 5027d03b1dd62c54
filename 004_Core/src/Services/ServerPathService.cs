namespace Core.Services;

/// <summary>
/// Splits server paths, which always use '/': "/a/b/c.txt" gives "/a/b" and "c.txt".
/// </summary>
public class ServerPathService : IServerPathService
{
    public string GetRemoteDirectoryPath(string remoteFilePath)
    {
        var index = remoteFilePath.TrimEnd('/').LastIndexOf('/');
        return index <= 0 ? "/" : remoteFilePath.Substring(0, index);
    }

    public string GetFileName(string filePath) => API.Utils.GetFileName(filePath.TrimEnd('/'));
}
