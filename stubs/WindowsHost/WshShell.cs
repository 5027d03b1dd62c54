// Stands in for the Windows Script Host shell (the "WScript.Shell" COM object) and its shortcuts:
// Save writes a shell link file (the .lnk format, MS-SHLLINK) with the target as its local base
// path, the arguments and the icon location.
using System.Text;

namespace WindowsHost;

public class WshShell
{
    public WshShortcut CreateShortcut(string pathLink) => new(pathLink);
}

public class WshShortcut
{
    private const uint HasLinkInfo = 0x02, HasArguments = 0x20, HasIconLocation = 0x40, IsUnicode = 0x80;

    public WshShortcut(string fullName)
    {
        FullName = fullName;
    }

    public string FullName { get; }
    public string TargetPath { get; set; } = "";
    public string Arguments { get; set; } = "";
    /// <summary>"path,index", as WScript takes it.</summary>
    public string IconLocation { get; set; } = "";

    public void Save()
    {
        var comma = IconLocation.LastIndexOf(',');
        var iconPath = comma < 0 ? IconLocation : IconLocation[..comma];
        var iconIndex = comma < 0 ? 0 : int.Parse(IconLocation[(comma + 1)..]);

        using var stream = new MemoryStream();
        using var writer = new BinaryWriter(stream);
        // ShellLinkHeader
        writer.Write(0x4C);
        writer.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
        writer.Write(HasLinkInfo | IsUnicode | (Arguments.Length > 0 ? HasArguments : 0) | (iconPath.Length > 0 ? HasIconLocation : 0));
        writer.Write(Directory.Exists(TargetPath) ? 0x10 : 0x80);
        writer.Write(new byte[24]);
        writer.Write(File.Exists(TargetPath) ? (uint)new FileInfo(TargetPath).Length : 0u);
        writer.Write(iconIndex);
        writer.Write(1);
        writer.Write(new byte[12]);
        // LinkInfo: a volume id (fixed drive, no label), the local base path, an empty suffix
        var basePath = Encoding.Latin1.GetBytes(TargetPath + "\0");
        const int headerSize = 0x1C, volumeIdSize = 0x11;
        writer.Write(headerSize + volumeIdSize + basePath.Length + 1);
        writer.Write(headerSize);
        writer.Write(1);
        writer.Write(headerSize);
        writer.Write(headerSize + volumeIdSize);
        writer.Write(0);
        writer.Write(headerSize + volumeIdSize + basePath.Length);
        writer.Write(volumeIdSize);
        writer.Write(3);
        writer.Write(0);
        writer.Write(0x10);
        writer.Write((byte)0);
        writer.Write(basePath);
        writer.Write((byte)0);
        // StringData
        foreach (var text in new[] { Arguments, iconPath }.Where(t => t.Length > 0))
        {
            writer.Write((ushort)text.Length);
            writer.Write(Encoding.Unicode.GetBytes(text));
        }
        writer.Write(0);
        File.WriteAllBytes(FullName, stream.ToArray());
    }
}
