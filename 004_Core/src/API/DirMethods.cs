using System.Net;
using Core.Utils;

namespace Core.API;

/// <summary>
/// Creates the folder at path (parents must exist); the reply describes the new folder.
/// </summary>
public class CreateDirByPath(string path) : BaseMethod<GetDirInfoResponse>
{
    public override async Task<GetDirInfoResponse> ExecuteAsync()
    {
        Guard.ArgumentNull(path, nameof(path));
        HttpWebRequest request = CreateRequest();
        AddParametersAsPostDataToRequest([new("path", path)], request);
        return await HandleAsyncResponse(request);
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/dir";
    public override HttpMethod HttpMethod => HttpMethod.Post;
}

/// <summary>
/// Creates the folder name in the folder parentPid with the given mtime; parentMtime is the mtime
/// the parent is to have afterwards. Times go as Unix seconds.
/// </summary>
public class CreateDirByPidAndPath(string parentPid, string name, DateTime mtime, DateTime parentMtime) : BaseMethod<GetDirInfoResponse>
{
    public override async Task<GetDirInfoResponse> ExecuteAsync()
    {
        Guard.ArgumentNull(parentPid, nameof(parentPid));
        Guard.ArgumentNull(name, nameof(name));
        HttpWebRequest request = CreateRequest();
        AddParametersAsPostDataToRequest([
            new("parent_id", parentPid), new("name", name),
            new("mtime", mtime.ToUnixTimestamp().ToString()), new("parent_mtime", parentMtime.ToUnixTimestamp().ToString())
        ], request);
        return await HandleAsyncResponse(request);
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/dir";
    public override HttpMethod HttpMethod => HttpMethod.Post;
}

/// <summary>
/// Moves (and renames) the folder name from srcParentPid to dstParentPid as newName; the two
/// mtimes are the ones the parents are to have afterwards. The reply describes the moved folder.
/// </summary>
public class MoveDirByPid(string srcParentPid, string dstParentPid, string name, string newName, DateTime srcParentMtime, DateTime dstParentMtime)
    : BaseMethod<GetDirInfoResponse>
{
    public override async Task<GetDirInfoResponse> ExecuteAsync()
    {
        Guard.ArgumentNull(srcParentPid, nameof(srcParentPid));
        Guard.ArgumentNull(dstParentPid, nameof(dstParentPid));
        HttpWebRequest request = CreateRequest();
        AddParametersAsPostDataToRequest([
            new("src_parent_id", srcParentPid), new("dst_parent_id", dstParentPid), new("name", name), new("new_name", newName),
            new("src_parent_mtime", srcParentMtime.ToUnixTimestamp().ToString()), new("dst_parent_mtime", dstParentMtime.ToUnixTimestamp().ToString())
        ], request);
        return await HandleAsyncResponse(request);
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/dir/move";
    public override HttpMethod HttpMethod => HttpMethod.Post;
}

/// <summary>
/// Deletes a folder, with its content when recursive; parentMtime (Unix seconds, 0: leave it) is
/// the mtime its parent is to have afterwards.
/// </summary>
public class DeleteDirectoryByPid(string pid, bool recursive, long parentMtime) : ApiCommand
{
    protected override IEnumerable<KeyValuePair<string, string>> Parameters =>
        [new("pid", pid), new("recursive", recursive.ToString().ToLower()), new("parent_mtime", parentMtime.ToString())];

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/dir";
    public override HttpMethod HttpMethod => HttpMethod.Delete;
}

public class DeleteDirectoryByPath(string path, bool recursive, long parentMtime) : ApiCommand
{
    protected override IEnumerable<KeyValuePair<string, string>> Parameters =>
        [new("path", path), new("recursive", recursive.ToString().ToLower()), new("parent_mtime", parentMtime.ToString())];

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/dir";
    public override HttpMethod HttpMethod => HttpMethod.Delete;
}
