// Stands in for the Recycle Bin that shell32's SHFileOperation (FO_DELETE with FOF_ALLOWUNDO) moves
// a file or folder into: each item goes, under its own name, into a folder of its own in
// ~/.local/share/WindowsHost/RecycleBin, with a line beside it saying where it came from and when,
// so it can be put back by hand.
namespace WindowsHost;

public static class RecycleBin
{
    /// <summary>Moves the file or folder into the bin; a path that is not there is left (SHFileOperation reports an error code).</summary>
    public static void MoveToRecycleBin(string path)
    {
        var item = Path.Combine(HostData.PathOf("RecycleBin"), Guid.NewGuid().ToString("N"));
        var target = Path.Combine(item, Path.GetFileName(Path.TrimEndingDirectorySeparator(path)));
        if (Directory.Exists(path))
        {
            Directory.CreateDirectory(item);
            Directory.Move(path, target);
        }
        else if (File.Exists(path))
        {
            Directory.CreateDirectory(item);
            File.Move(path, target);
        }
        else
        {
            return;
        }

        File.WriteAllText(item + ".txt", $"{path}\t{DateTime.Now:s}\n");
    }
}
