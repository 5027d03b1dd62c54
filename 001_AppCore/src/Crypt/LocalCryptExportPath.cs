using System.Collections.Generic;
using System.Linq;
using Common.Adapter;
namespace App.Core.Crypt;
/// <summary>
/// Path joining and relative paths done on separator tokens, so doubled or trailing separators are
/// dropped; only the leading root or share separators of a join stay.
/// </summary>
public class LocalCryptExportPath : ILocalCryptExportPath
{
    private readonly IPath _path;
    public LocalCryptExportPath(IPath path)
    {
        _path = path;
    }
    /// <summary>
    /// Null or empty gives no tokens, so such parts vanish from a join.
    /// </summary>
    private IEnumerable<string> GetTokens(string localPath)
    {
        if (string.IsNullOrEmpty(localPath))
        {
            return Enumerable.Empty<string>();
        }

        return localPath.Split(_path.DirectorySeparatorChar);
    }
    private string Combine(IEnumerable<string> localPath)
    {
        return Combine(localPath.ToArray());
    }

    public string Combine(params string[] localPaths)
    {
        var tokens = ParseTokens(localPaths);
        // A path from the root ("/home/...") or a network share ("\\server\share") keeps its leading
        // separators, which have no token of their own.
        var rootPrefix = OperatingSystem.IsWindows() ? new string(_path.DirectorySeparatorChar, 2) : _path.DirectorySeparatorChar.ToString();
        var root = localPaths.FirstOrDefault()?.StartsWith(rootPrefix) == true
            ? rootPrefix
            : "";
        return root + JoinTokens(tokens);
    }

    /// <summary>
    /// Empty tokens are removed, e.g. "a\\" and "\\b" join to "a\b".
    /// </summary>
    private string[] ParseTokens(IEnumerable<string> localPaths)
    {
        return localPaths
            .Select(GetTokens)
            .SelectMany(token => token)
            .Select(token => token.Trim(_path.DirectorySeparatorChar))
            .Where(token => !string.IsNullOrEmpty(token))
            .ToArray();
    }

    private string JoinTokens(params string[] tokens)
    {
        var seperator = _path.DirectorySeparatorChar.ToString();
        return string.Join(seperator, tokens);
    }

    /// <summary>
    /// Zip stops at the shorter sequence, so only the shared leading tokens are compared, by
    /// ordinal, case-sensitive equality.
    /// </summary>
    private bool StartsWith(string localPath, string basePath)
    {
        var localTokens = GetTokens(localPath);
        var baseTokens = GetTokens(basePath);

        return localTokens
            .Zip(baseTokens, string.Equals)
            .All(b => b);
    }

    public string GetRelativePath(string basePath, string localPath)
    {
        if (!StartsWith(localPath, basePath))
        {
            return string.Empty;
        }

        var localTokens = GetTokens(localPath);
        var baseTokens = GetTokens(basePath);

        // One fewer than the base token count is skipped, so the result keeps the last base folder
        // name: base "C:\Sync", path "C:\Sync\X\f" gives "Sync\X\f".
        var skipCount = baseTokens.Count() - 1;
        var path = localTokens.Skip(skipCount);

        return Combine(path);
    }
}
