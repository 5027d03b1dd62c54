using System.Net;
using System.Web;

namespace Core.API;

/// <summary>
/// Moves (and renames) the file name from srcParentPid to dstParentPid as newName; the two mtimes
/// (Unix seconds) are the ones the parents are to have afterwards. onExist says what happens when
/// newName is taken: nothing (the server refuses with 409), overwrite or autoname.
/// </summary>
public class MoveFile(string srcParentPid, string dstParentPid, string name, string newName, long srcParentMtime, long dstParentMtime,
    OnExistAction onExist = OnExistAction.Nothing) : BaseMethod<FileResponse>
{
    public override async Task<FileResponse> ExecuteAsync()
    {
        Guard.ArgumentNull(srcParentPid, nameof(srcParentPid));
        Guard.ArgumentNull(dstParentPid, nameof(dstParentPid));
        HttpWebRequest request = CreateRequest();
        AddParametersAsPostDataToRequest([
            new("src_parent_id", srcParentPid), new("dst_parent_id", dstParentPid), new("name", name), new("new_name", newName),
            new("src_parent_mtime", srcParentMtime.ToString()), new("dst_parent_mtime", dstParentMtime.ToString()),
            new("on_exist", onExist.ToString().ToLower())
        ], request);
        return await HandleAsyncResponse(request);
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file/move";
    public override HttpMethod HttpMethod => HttpMethod.Post;
}

/// <summary>
/// Deletes a file; parentMtime (Unix seconds) is the mtime its parent is to have afterwards.
/// </summary>
public class DeleteFileByPid(string pid, long parentMtime) : ApiCommand
{
    protected override IEnumerable<KeyValuePair<string, string>> Parameters => [new("pid", pid), new("parent_mtime", parentMtime.ToString())];

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file";
    public override HttpMethod HttpMethod => HttpMethod.Delete;
}

public class DeleteFileByPath(string path, long parentMtime) : ApiCommand
{
    protected override IEnumerable<KeyValuePair<string, string>> Parameters => [new("path", path), new("parent_mtime", parentMtime.ToString())];

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file";
    public override HttpMethod HttpMethod => HttpMethod.Delete;
}

/// <summary>
/// Deletes files and folders (with their content) by path in one request, one "path" field each.
/// </summary>
public class FilesystemDeleteByPath(string[] paths) : ApiCommand
{
    protected override IEnumerable<KeyValuePair<string, string>> Parameters => paths.Select(p => new KeyValuePair<string, string>("path", p));

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/filesystem";
    public override HttpMethod HttpMethod => HttpMethod.Delete;
}

/// <summary>
/// Creates the file name in the folder parentPid from the first chunk of its content; a file of
/// that name must not exist yet. Times are Unix seconds.
/// </summary>
public class PostFileByDirectoryId(string parentPid, string name, long mtime, long parentMtime, byte[] data) : BaseMethod<FileResponse>
{
    public override async Task<FileResponse> ExecuteAsync()
    {
        Guard.ArgumentNull(parentPid, nameof(parentPid));
        Guard.ArgumentNull(name, nameof(name));
        Guard.ArgumentNull(data, nameof(data));
        HttpWebRequest request = CreateRequest();
        request.ContentType = "application/octet-stream";
        request.ContentLength = data.Length;
        using (var stream = request.GetRequestStream())
        {
            stream.Write(data, 0, data.Length);
        }

        return await HandleAsyncResponse(request);
    }

    public override string ApiUrl =>
        FenbeNixApiParams.ApiUri + $"/file?dir_id={HttpUtility.UrlEncode(parentPid)}&name={HttpUtility.UrlEncode(name)}&mtime={mtime}&parent_mtime={parentMtime}";

    public override HttpMethod HttpMethod => HttpMethod.Post;
}

/// <summary>
/// Uploads a buffer as the file name into the folder at parentPath; the server sets the times.
/// </summary>
public class PutFileFromBufferByPath : PutFileFromBuffer
{
    public PutFileFromBufferByPath(string parentPath, string fileName, byte[] buffer) : base(parentPath, fileName, buffer, default, default)
    {
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file?dir={0}&name={1}";
}
