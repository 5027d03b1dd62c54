// The Windows host stand-in's own storage: every piece keeps its data in files under the user's
// data folder (~/.local/share/WindowsHost), so that a restart, and the other process, find it.
using System.Text.Json;

namespace WindowsHost;

internal static class HostData
{
    public static string Folder
    {
        get
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "WindowsHost");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }

    public static string PathOf(string name) => Path.Combine(Folder, name);

    /// <summary>Reads the JSON file, or none when there is no file.</summary>
    public static T Read<T>(string name, T none = default)
    {
        var path = PathOf(name);
        return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) ?? none : none;
    }

    /// <summary>Writes the JSON file whole (through a temporary file, readable by the user only).</summary>
    public static void Write<T>(string name, T value)
    {
        var path = PathOf(name);
        var temporary = path + "." + Environment.ProcessId + ".tmp";
        File.WriteAllText(temporary, JsonSerializer.Serialize(value));
        File.SetUnixFileMode(temporary, UnixFileMode.UserRead | UnixFileMode.UserWrite);
        File.Move(temporary, path, true);
    }

    /// <summary>Runs a read-change-write of the host's files under one lock shared by the processes.</summary>
    public static T Locked<T>(Func<T> action)
    {
        var lockPath = PathOf("lock");
        while (true)
        {
            try
            {
                using var _ = new FileStream(lockPath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
                return action();
            }
            catch (IOException) when (File.Exists(lockPath))
            {
                Thread.Sleep(10);
            }
        }
    }
}
