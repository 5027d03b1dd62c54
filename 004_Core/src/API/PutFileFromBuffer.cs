using System.Web;
using Core.Utils;

namespace Core.API;

/// <summary>
/// Uploads a byte buffer as a file named fileName into the directory given by path (ByPid: by its
/// id). The four ApiUrl placeholders are the directory, the name, the file's mtime and the parent's
/// mtime in Unix seconds; the reply describes the stored file.
/// </summary>
public class PutFileFromBuffer : BaseMethod<FileResponse>
{
    private readonly string _parent;
    private readonly string _fileName;
    private readonly byte[] _buffer;
    private readonly DateTime _mTime;
    private readonly DateTime _parentMTime;

    public PutFileFromBuffer(string parent, string fileName, byte[] buffer, DateTime mTime, DateTime parentMTime)
    {
        _parent = parent;
        _fileName = fileName;
        _buffer = buffer;
        _mTime = mTime;
        _parentMTime = parentMTime;
    }

    public override async Task<FileResponse> ExecuteAsync()
    {
        Guard.ArgumentNull(_parent, "parent");
        Guard.ArgumentNull(_fileName, "fileName");
        Guard.ArgumentNull(_buffer, "buffer");

        var uri = new Uri(string.Format(ApiUrl, HttpUtility.UrlEncode(_parent), HttpUtility.UrlEncode(_fileName),
            _mTime.ToUnixTimestamp(), _parentMTime.ToUnixTimestamp()), UriKind.Absolute);
        var request = CreateRequest(uri);
        request.ContentType = "application/octet-stream";
        request.ContentLength = _buffer.Length;
        using (var stream = request.GetRequestStream())
        {
            stream.Write(_buffer, 0, _buffer.Length);
        }

        return await HandleAsyncResponse(request);
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file?dir={0}&name={1}&mtime={2}&parent_mtime={3}";

    public override HttpMethod HttpMethod => HttpMethod.Put;
}
