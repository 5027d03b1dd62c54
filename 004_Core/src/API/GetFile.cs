using System.Net;
using System.Web;

namespace Core.API;

/// <summary>
/// Downloads a file's bytes. With To above 0 only bytes From..To (both inclusive) are asked for
/// through a Range header; (0, 0) asks for the whole file.
/// </summary>
public abstract class GetFile : BaseMethod<byte[]>
{
    private readonly CancellationToken _ct;

    public string Identifier { get; }
    public long From { get; }
    public long To { get; }

    protected GetFile(CancellationToken ct, string identifier, long from, long to)
    {
        Guard.ArgumentNull(identifier, nameof(identifier));
        _ct = ct;
        Identifier = identifier;
        From = from;
        To = to;
    }

    public override async Task<byte[]> ExecuteAsync()
    {
        var request = CreateRequest();
        if (To > 0)
        {
            request.AddRange(From, To);
        }

        // Aborting the request ends a pending download when the caller cancels; the caller then
        // sees the cancellation, not the aborted request.
        using var registration = _ct.Register(request.Abort);
        try
        {
            using var response = await request.GetResponseAsync().ConfigureAwait(false);
            using var stream = response.GetResponseStream();
            using var buffer = new MemoryStream();
            await stream.CopyToAsync(buffer, _ct).ConfigureAwait(false);
            return buffer.ToArray();
        }
        catch (WebException) when (_ct.IsCancellationRequested)
        {
            throw new OperationCanceledException(_ct);
        }
    }

    public override HttpMethod HttpMethod => HttpMethod.Get;
}

public class GetFileByPid : GetFile
{
    public GetFileByPid(CancellationToken ct, string pid, long from = 0, long to = 0) : base(ct, pid, from, to)
    {
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + $"/file?pid={HttpUtility.UrlEncode(Identifier)}";
}

public class GetFileByPath : GetFile
{
    public GetFileByPath(CancellationToken ct, string path, long from = 0, long to = 0) : base(ct, path, from, to)
    {
    }

    public override string ApiUrl => FenbeNixApiParams.ApiUri + $"/file?path={HttpUtility.UrlEncode(Identifier)}";
}
