// Stands in for the Windows registry (advapi32 Reg* calls through Microsoft.Win32.RegistryKey):
// the hives the code opens, each a tree of keys with typed values, kept in registry.json of the
// host's data folder. Names are case-insensitive, as in the registry.
using System.Text.Json;
using Microsoft.Win32;

namespace WindowsHost;

/// <summary>
/// Each call takes the host's lock, loads the whole tree from registry.json and, for a change,
/// writes it back; a key holds only its path and writable flag, so it sees what any other key
/// wrote.
/// </summary>
public sealed class RegistryKey : IDisposable
{
    private const string FileName = "registry.json";

    public class Value
    {
        public RegistryValueKind Kind { get; set; }
        public JsonElement Data { get; set; }
    }

    public class Node
    {
        public Dictionary<string, Value> Values { get; set; } = new(StringComparer.OrdinalIgnoreCase);
        public Dictionary<string, Node> SubKeys { get; set; } = new(StringComparer.OrdinalIgnoreCase);
    }

    private readonly string[] _path;
    private readonly bool _writable;

    private RegistryKey(string[] path, bool writable)
    {
        _path = path;
        _writable = writable;
    }

    /// <summary>The root key of the hive; the view makes no difference here.</summary>
    public static RegistryKey OpenBaseKey(RegistryHive hive, RegistryView view) => new([HiveName(hive)], true);

    public RegistryKey OpenSubKey(string name) => OpenSubKey(name, false);

    /// <summary>Null when the key does not exist.</summary>
    public RegistryKey OpenSubKey(string name, bool writable)
    {
        // A null name opens this same key in this stub, where .NET's RegistryKey throws
        // ArgumentNullException.
        var path = _path.Concat(Split(name)).ToArray();
        return Read(root => Find(root, path) != null) ? new RegistryKey(path, writable) : null;
    }

    /// <summary>
    /// Only SetValue checks the writable flag here: creating subkeys, deleting trees and deleting
    /// values work through a read-only key, where .NET throws UnauthorizedAccessException.
    /// </summary>
    public RegistryKey CreateSubKey(string subKey)
    {
        var path = _path.Concat(Split(subKey)).ToArray();
        Change(root => Find(root, path, create: true));
        return new RegistryKey(path, true);
    }

    public void DeleteSubKeyTree(string subKey) => DeleteSubKeyTree(subKey, true);

    public void DeleteSubKeyTree(string subKey, bool throwOnMissingSubKey)
    {
        var parts = Split(subKey);
        Change(root =>
        {
            var parent = Find(root, _path.Concat(parts[..^1]).ToArray());
            if ((parent == null || !parent.SubKeys.Remove(parts[^1])) && throwOnMissingSubKey)
            {
                throw new ArgumentException("The subkey does not exist.", nameof(subKey));
            }
            return true;
        });
    }

    public string[] GetValueNames() => Read(root => This(root).Values.Keys.ToArray());

    public string[] GetSubKeyNames() => Read(root => This(root).SubKeys.Keys.ToArray());

    /// <summary>Null when the value does not exist.</summary>
    public object GetValue(string name) =>
        Read(root => This(root).Values.TryGetValue(name ?? "", out var value) ? FromJson(value) : null);

    public RegistryValueKind GetValueKind(string name) =>
        Read(root => This(root).Values.TryGetValue(name ?? "", out var value) ? value.Kind
            : throw new IOException("The specified registry value does not exist."));

    public void SetValue(string name, object value) => SetValue(name, value, value switch
    {
        int => RegistryValueKind.DWord,
        byte[] => RegistryValueKind.Binary,
        string[] => RegistryValueKind.MultiString,
        _ => RegistryValueKind.String,
    });

    public void SetValue(string name, object value, RegistryValueKind valueKind)
    {
        ArgumentNullException.ThrowIfNull(value);
        if (!_writable)
        {
            throw new UnauthorizedAccessException("Cannot write to the registry key.");
        }
        object data = valueKind switch
        {
            RegistryValueKind.DWord => Convert.ToInt32(value),
            RegistryValueKind.QWord => Convert.ToInt64(value),
            RegistryValueKind.Binary => (byte[])value,
            RegistryValueKind.MultiString => (string[])value,
            _ => value.ToString(),
        };
        Change(root => This(root).Values[name ?? ""] = new Value { Kind = valueKind, Data = JsonSerializer.SerializeToElement(data) });
    }

    public void DeleteValue(string name, bool throwOnMissingValue)
    {
        Change(root =>
        {
            if (!This(root).Values.Remove(name ?? "") && throwOnMissingValue)
            {
                throw new ArgumentException("No value exists with that name.", nameof(name));
            }
            return true;
        });
    }

    /// <summary>
    /// Disposing frees nothing and the key stays usable, where .NET closes it and throws
    /// ObjectDisposedException on later use.
    /// </summary>
    public void Dispose()
    {
    }

    private Node This(Node root) => Find(root, _path) ?? throw new IOException("The registry key has been deleted.");

    /// <summary>
    /// An ExpandString value comes back unexpanded here, where .NET's GetValue expands its
    /// environment variables.
    /// </summary>
    private static object FromJson(Value value) => value.Kind switch
    {
        RegistryValueKind.DWord => value.Data.GetInt32(),
        RegistryValueKind.QWord => value.Data.GetInt64(),
        RegistryValueKind.Binary => value.Data.GetBytesFromBase64(),
        RegistryValueKind.MultiString => value.Data.Deserialize<string[]>(),
        _ => value.Data.GetString(),
    };

    private static Node Find(Node root, string[] path, bool create = false)
    {
        var node = root;
        foreach (var part in path)
        {
            if (!node.SubKeys.TryGetValue(part, out var child))
            {
                if (!create)
                {
                    return null;
                }
                node.SubKeys[part] = child = new Node();
            }
            node = child;
        }
        return node;
    }

    private static string[] Split(string name) => (name ?? "").Split('\\', StringSplitOptions.RemoveEmptyEntries);

    private static T Read<T>(Func<Node, T> read) => HostData.Locked(() => read(Load()));

    private static void Change<T>(Func<Node, T> change) => HostData.Locked(() =>
    {
        var root = Load();
        change(root);
        HostData.Write(FileName, root);
        return true;
    });

    // Deserialized dictionaries lose their comparer: the tree is rebuilt with case-insensitive names.
    private static Node Load() => Rebuild(HostData.Read(FileName, new Node()));

    private static Node Rebuild(Node node) => new()
    {
        Values = new Dictionary<string, Value>(node.Values, StringComparer.OrdinalIgnoreCase),
        SubKeys = node.SubKeys.ToDictionary(s => s.Key, s => Rebuild(s.Value), StringComparer.OrdinalIgnoreCase),
    };

    private static string HiveName(RegistryHive hive) => hive switch
    {
        RegistryHive.CurrentUser => "HKEY_CURRENT_USER",
        RegistryHive.LocalMachine => "HKEY_LOCAL_MACHINE",
        RegistryHive.ClassesRoot => "HKEY_CLASSES_ROOT",
        RegistryHive.Users => "HKEY_USERS",
        RegistryHive.CurrentConfig => "HKEY_CURRENT_CONFIG",
        _ => throw new ArgumentException("Unsupported hive.", nameof(hive)),
    };
}
