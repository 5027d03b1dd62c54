// Stands in for the storage behind the provider's storage server: the user's files live in a folder
// on disk (<data>/files), and <data>/state.json keeps what a folder can't: the ids (pids) given to
// paths, shares, download links, synced-folder marks and the tokens issued. The hashes are those
// the client checks against (Core.Services.HashSyncService): SHA1 block trees, summed mod 2^160.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace StorageServer;

/// <summary>A request the server refuses, with the HTTP status it answers.</summary>
public class ApiError(int status, string message) : Exception(message)
{
    public int Status { get; } = status;
}

/// <summary>A shared folder (Type "dir") or a download link (Type "file").</summary>
public class Share
{
    public string Id, Pid, Type, Password, ShareKey;
    public bool Writable;
    public long Created, Modified, Count;
    public long? ValidUntil, MaxCount;
}

/// <summary>An authorization code, refresh token or access token (Kind), with its expiry.</summary>
public class Token
{
    public string Kind, Scope, Parent;
    public long Expires;
}

public class State
{
    public Dictionary<string, string> Ids { get; set; } = new();
    public Dictionary<string, Share> Shares { get; set; } = new();
    public Dictionary<string, Share> Links { get; set; } = new();
    public List<string> SyncedFolders { get; set; } = new();
    public Dictionary<string, Token> Tokens { get; set; } = new();
    public long Next { get; set; }
}

public class Storage
{
    private static readonly JsonSerializerOptions Json = new() { IncludeFields = true, WriteIndented = true };
    private static readonly long[] BlockSize = [4096, 1L << 20, 1L << 28, 1L << 36, 1L << 44, 1L << 52];
    private readonly Dictionary<(string, long, long), string> _chashes = new();
    private readonly string _stateFile;

    /// <summary>Held around every read-modify-write of the folder or the state.</summary>
    public readonly object Gate = new();
    public readonly string Root;
    public readonly State State;

    public Storage(string dataFolder)
    {
        Root = Path.GetFullPath(Path.Combine(dataFolder, "files"));
        Directory.CreateDirectory(Root);
        _stateFile = Path.Combine(dataFolder, "state.json");
        State = File.Exists(_stateFile) ? JsonSerializer.Deserialize<State>(File.ReadAllText(_stateFile), Json) : new State();
    }

    public void Save() => File.WriteAllText(_stateFile, JsonSerializer.Serialize(State, Json));

    public string NewId(string prefix) => prefix + ++State.Next;

    public static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    // ---- paths: the server's "/a/b" is <Root>/a/b ----

    public static string Normalize(string path)
    {
        var parts = (path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Any(p => p is "." or "..")) throw new ApiError(400, $"Invalid path '{path}'");
        return "/" + string.Join('/', parts);
    }

    public static string Join(string folder, string name)
    {
        if (string.IsNullOrEmpty(name) || name.Contains('/') || name is "." or "..") throw new ApiError(400, $"Invalid name '{name}'");
        return folder == "/" ? "/" + name : folder + "/" + name;
    }

    public static string ParentOf(string path) => path == "/" ? null : path[..Math.Max(1, path.LastIndexOf('/'))];

    public static string NameOf(string path) => path[(path.LastIndexOf('/') + 1)..];

    public static bool IsUnder(string path, string folder) => path == folder || path.StartsWith(folder == "/" ? "/" : folder + "/");

    /// <summary>Name and path as the API sends them in /meta and share replies: each segment URL-encoded.</summary>
    public static string Encode(string path) => string.Join('/', path.Split('/').Select(Uri.EscapeDataString));

    public string Disk(string path) => Path.Combine(Root, Normalize(path).TrimStart('/'));

    public bool IsFolder(string path) => Directory.Exists(Disk(path));

    public bool IsFile(string path) => File.Exists(Disk(path));

    public string Existing(string path)
    {
        path = Normalize(path);
        if (!IsFile(path) && !IsFolder(path)) throw new ApiError(404, $"No such file or folder '{path}'");
        return path;
    }

    public string PidOf(string path)
    {
        if (!State.Ids.TryGetValue(path, out var pid))
        {
            State.Ids[path] = pid = NewId("p");
            Save();
        }

        return pid;
    }

    public string PathOf(string pid)
    {
        var path = State.Ids.FirstOrDefault(kv => kv.Value == pid).Key;
        return path != null && (IsFile(path) || IsFolder(path)) ? path : throw new ApiError(404, $"No such pid '{pid}'");
    }

    /// <summary>The member a request names by pid or else by path.</summary>
    public string Resolve(string pid, string path) => !string.IsNullOrEmpty(pid) ? PathOf(pid) : Existing(path);

    public string FolderAt(string path) => IsFolder(path) ? path : throw new ApiError(400, $"'{path}' is no folder");

    public string FileAt(string path) => IsFile(path) ? path : throw new ApiError(400, $"'{path}' is no file");

    // ---- changes ----

    public void Move(string from, string to)
    {
        if (IsUnder(to, from)) throw new ApiError(400, "A folder can't move into itself");
        if (IsFolder(from)) Directory.Move(Disk(from), Disk(to));
        else File.Move(Disk(from), Disk(to), true);
        foreach (var key in State.Ids.Keys.Where(k => IsUnder(k, to)).ToList()) State.Ids.Remove(key);
        foreach (var (key, pid) in State.Ids.Where(kv => IsUnder(kv.Key, from)).ToList())
        {
            State.Ids.Remove(key);
            State.Ids[to + key[from.Length..]] = pid;
        }

        Save();
    }

    public void Delete(string path)
    {
        if (IsFolder(path)) Directory.Delete(Disk(path), true);
        else File.Delete(Disk(path));
        var gone = State.Ids.Where(kv => IsUnder(kv.Key, path)).ToList();
        foreach (var (key, pid) in gone)
        {
            State.Ids.Remove(key);
            foreach (var shares in new[] { State.Shares, State.Links })
            foreach (var share in shares.Values.Where(s => s.Pid == pid).ToList()) shares.Remove(share.Id);
            State.SyncedFolders.Remove(key);
        }

        Save();
    }

    /// <summary>
    /// Sets the mtime (Unix seconds); 0 or less leaves it. Every write ends here, so a file's cached
    /// chash is dropped: a write at an offset keeps the size, and the mtime may be set back.
    /// </summary>
    public void SetMtime(string path, long mtime)
    {
        foreach (var key in _chashes.Keys.Where(k => k.Item1 == path).ToList()) _chashes.Remove(key);
        if (mtime <= 0 || path == null) return;
        var time = DateTimeOffset.FromUnixTimeSeconds(mtime).UtcDateTime;
        if (IsFolder(path)) Directory.SetLastWriteTimeUtc(Disk(path), time);
        else File.SetLastWriteTimeUtc(Disk(path), time);
    }

    public long Mtime(string path) => new DateTimeOffset(IsFolder(path)
        ? Directory.GetLastWriteTimeUtc(Disk(path)) : File.GetLastWriteTimeUtc(Disk(path))).ToUnixTimeSeconds();

    public long Ctime(string path) => new DateTimeOffset(IsFolder(path)
        ? Directory.GetCreationTimeUtc(Disk(path)) : File.GetCreationTimeUtc(Disk(path))).ToUnixTimeSeconds();

    public long Size(string path) => IsFolder(path)
        ? Directory.EnumerateFiles(Disk(path), "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length)
        : new FileInfo(Disk(path)).Length;

    public IEnumerable<string> Members(string folder) =>
        Directory.EnumerateFileSystemEntries(Disk(folder)).Select(e => Join(folder, Path.GetFileName(e))).Order(StringComparer.Ordinal);

    // ---- what the API tells of a member ----

    public Dictionary<string, object> Describe(string path, bool encoded = false, string home = null)
    {
        var name = path == "/" ? "" : NameOf(path);
        var parent = ParentOf(path);
        return new Dictionary<string, object>
        {
            ["id"] = PidOf(path),
            ["name"] = encoded ? Uri.EscapeDataString(name) : name,
            ["parent_id"] = parent == null ? null : PidOf(parent),
            ["path"] = encoded ? Encode(path) : path,
            ["type"] = IsFolder(path) ? "dir" : "file",
            ["size"] = Size(path),
            ["ctime"] = Ctime(path),
            ["mtime"] = Mtime(path),
            ["readable"] = true,
            ["writable"] = home == null || IsUnder(path, home),
            ["mhash"] = Mhash(path),
            ["chash"] = Chash(path),
            ["nhash"] = Hex(Sha1(name)),
        };
    }

    // ---- hashes ----

    private static byte[] Sha1(string text) => SHA1.HashData(Encoding.UTF8.GetBytes(text));

    private static string Hex(byte[] hash) => Convert.ToHexStringLower(hash);

    private static byte[] Add(byte[] a, byte[] b)
    {
        var sum = new byte[20];
        for (int i = 19, carry = 0; i >= 0; i--)
        {
            var v = a[i] + b[i] + carry;
            sum[i] = (byte)v;
            carry = v >> 8;
        }

        return sum;
    }

    /// <summary>
    /// Hash of the block of a level that starts at offset: a level-0 block is the SHA1 of its 4096
    /// bytes (zero-padded, all zeros: the empty hash); a higher one sums SHA1(child hash + index)
    /// over its up to 256 non-empty children.
    /// </summary>
    public static byte[] BlockHash(Stream stream, int level, long offset)
    {
        if (level <= 0)
        {
            var block = new byte[4096];
            if (offset < stream.Length)
            {
                stream.Position = offset;
                stream.ReadAtLeast(block, block.Length, false);
            }

            return block.All(b => b == 0) ? new byte[20] : SHA1.HashData(block);
        }

        var sum = new byte[20];
        var child = BlockSize[Math.Min(level, BlockSize.Length) - 1];
        for (var i = 0; i < 256 && offset + i * child <= stream.Length; i++)
        {
            var hash = BlockHash(stream, level - 1, offset + i * child);
            if (hash.Any(b => b != 0)) sum = Add(sum, SHA1.HashData([.. hash, (byte)i]));
        }

        return sum;
    }

    public static long BlockSizeOf(int level) => BlockSize[Math.Clamp(level, 0, BlockSize.Length - 1)];

    public static int TopLevel(long size)
    {
        var level = 0;
        while (level < BlockSize.Length - 1 && size > BlockSize[level]) level++;
        return level;
    }

    public string Mhash(string path)
    {
        var name = Sha1(path == "/" ? "" : NameOf(path));
        byte[] size = IsFolder(path) ? [] : BitConverter.GetBytes(Size(path));
        return Hex(SHA1.HashData([.. name, .. size, .. BitConverter.GetBytes(Mtime(path))]));
    }

    /// <summary>A file's block-tree hash; a folder's is the sum of its members' chash and mhash.</summary>
    public string Chash(string path)
    {
        if (IsFolder(path)) return Members(path).Aggregate(Hex(new byte[20]), (sum, m) => Hex(Add(Add(Convert.FromHexString(sum),
            Convert.FromHexString(Chash(m))), Convert.FromHexString(Mhash(m)))));
        var info = new FileInfo(Disk(path));
        var key = (path, info.Length, info.LastWriteTimeUtc.Ticks);
        if (!_chashes.TryGetValue(key, out var chash))
        {
            using var stream = info.OpenRead();
            _chashes[key] = chash = Hex(BlockHash(stream, TopLevel(info.Length), 0));
        }

        return chash;
    }
}
