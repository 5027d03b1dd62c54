// Stands in for kernel32's GetPrivateProfileString/WritePrivateProfileString: sections and keys
// of an ini file (such as desktop.ini), read and written in place. Names are case-insensitive.
namespace WindowsHost;

public static class PrivateProfile
{
    /// <summary>
    /// Writes the key's value (a null value deletes the key, a null key the whole section); the
    /// file and the section are made when missing.
    /// </summary>
    public static bool WritePrivateProfileString(string section, string key, string value, string filePath)
    {
        var lines = File.Exists(filePath) ? File.ReadAllLines(filePath).ToList() : new List<string>();
        var (start, end) = FindSection(lines, section);
        if (key == null)
        {
            if (start >= 0)
            {
                lines.RemoveRange(start, end - start);
            }
        }
        else
        {
            if (start < 0)
            {
                lines.Add("[" + section + "]");
                start = lines.Count - 1;
                end = lines.Count;
            }
            var at = FindKey(lines, start, end, key);
            if (at >= 0 && value == null)
            {
                lines.RemoveAt(at);
            }
            else if (at >= 0)
            {
                lines[at] = key + "=" + value;
            }
            else if (value != null)
            {
                lines.Insert(end, key + "=" + value);
            }
        }
        File.WriteAllLines(filePath, lines);
        return true;
    }

    /// <summary>The key's value, or the default, cut to fit the buffer of size characters (with its terminator).</summary>
    public static int GetPrivateProfileString(string section, string key, string @default, System.Text.StringBuilder retVal, int size, string filePath)
    {
        var value = @default ?? "";
        if (File.Exists(filePath))
        {
            var lines = File.ReadAllLines(filePath).ToList();
            var (start, end) = FindSection(lines, section);
            var at = start < 0 ? -1 : FindKey(lines, start, end, key);
            if (at >= 0)
            {
                value = lines[at][(lines[at].IndexOf('=') + 1)..].Trim();
            }
        }
        if (value.Length > size - 1)
        {
            value = value[..Math.Max(0, size - 1)];
        }
        retVal.Clear().Append(value);
        return value.Length;
    }

    // The section's header line and the line after its last line; (-1, -1) when missing.
    private static (int Start, int End) FindSection(List<string> lines, string section)
    {
        var start = lines.FindIndex(l => string.Equals(l.Trim(), "[" + section + "]", StringComparison.OrdinalIgnoreCase));
        if (start < 0)
        {
            return (-1, -1);
        }
        var end = lines.FindIndex(start + 1, l => l.TrimStart().StartsWith('['));
        return (start, end < 0 ? lines.Count : end);
    }

    private static int FindKey(List<string> lines, int start, int end, string key) =>
        lines.FindIndex(start + 1, end - start - 1, l => l.Contains('=') && string.Equals(l[..l.IndexOf('=')].Trim(), key, StringComparison.OrdinalIgnoreCase));
}
