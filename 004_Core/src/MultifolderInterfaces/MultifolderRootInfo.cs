namespace Core.MultifolderInterfaces;

/// <summary>
/// An extra synced folder as the user sees it listed: name, local path, when it was added and its
/// size in bytes.
/// </summary>
public class MultifolderRootInfo
{
    public MultifolderRootInfo(string name, string localPath, DateTime dateAdded, long size)
    {
        Name = name;
        LocalPath = localPath;
        DateAdded = dateAdded;
        Size = size;
    }

    public string Name { get; }
    public string LocalPath { get; }
    public DateTime DateAdded { get; }
    public long Size { get; }
}
