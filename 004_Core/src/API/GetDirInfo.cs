using System.Web;

namespace Core.API;

/// <summary>
/// One page of a directory listing, starting at the given member offset; with foldersOnly the
/// server leaves files out of the members. The server returns at most
/// IApiServiceConfig.GetDirInfoMaxPageSize members a page.
/// </summary>
public abstract class GetDirInfo : BaseMethod<GetDirInfoResponse>
{
    protected const string Fields = "id,name,parent_id,path,type,size,ctime,mtime,readable,writable,mhash,chash,nhash,member_count,members";

    public uint Offset { get; }
    public bool FoldersOnly { get; }

    protected GetDirInfo(uint offset, bool foldersOnly)
    {
        Offset = offset;
        FoldersOnly = foldersOnly;
    }

    protected string PageQuery => $"&offset={Offset}&members={(FoldersOnly ? "dirs" : "all")}&fields={Fields}";

    public override HttpMethod HttpMethod => HttpMethod.Get;
}

public class GetDirInfoByPid : GetDirInfo
{
    public string Pid { get; }

    public GetDirInfoByPid(string pid, uint offset, bool foldersOnly) : base(offset, foldersOnly)
    {
        Guard.ArgumentNull(pid, nameof(pid));
        Pid = pid;
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + $"/dir?pid={HttpUtility.UrlEncode(Pid)}{PageQuery}";
}

public class GetDirInfoByPath : GetDirInfo
{
    public string Path { get; }

    public GetDirInfoByPath(string path, uint offset, bool foldersOnly) : base(offset, foldersOnly)
    {
        Guard.ArgumentNull(path, nameof(path));
        Path = path;
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + $"/dir?path={HttpUtility.UrlEncode(Path)}{PageQuery}";
}
