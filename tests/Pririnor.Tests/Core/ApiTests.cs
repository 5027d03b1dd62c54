/*
 * Runs each API method class against LocalApi and checks the exact request it sends (method, path
 * and query, content type, body, Range and Authorization) and how it reads the reply. A second set
 * maps HTTP failure codes, and a refused connection, to ApiErrorState and OperationExecutionError.
 * A last test checks that a pre-cancelled token ends a download as cancelled. The tests share the
 * process-wide IoC container that LocalApi replaces, hence the collection.
 */
using System.Net;
using Common.Enumerations;
using Core.API;
using Core.API.SyncedFolder;
using Core.Extensions;
using Xunit;

namespace Pririnor.Tests.Core;

[Collection("IoCContainer")]
public class ApiTests
{
    /// <summary>
    /// The bearer token every call carries; the header holds its text Base64-encoded.
    /// </summary>
    private static readonly AccessToken Token = new("tok", OAuthTokenType.Bearer, 3600);
    private const string Form = "application/x-www-form-urlencoded";

    /// <summary>
    /// Sets the token and executes, boxing the typed result so that rows with different result
    /// types fit one table.
    /// </summary>
    private static async Task<object> Run<T>(BaseMethod<T> method)
    {
        method.Token = Token;
        return await method.ExecuteAsync();
    }

    [Fact]
    public async Task Each_kind_of_api_method_sends_its_request_and_reads_the_reply()
    {
        using var api = new LocalApi();
        // Times go out as Unix seconds. This one is 1704164645, and the parent time one hour later
        // is 1704168245.
        var mtime = new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc);
        // Each row holds the call, the expected HTTP method, the path and query with the /api
        // prefix removed, the content type, the body, the reply to send and a check of the parsed
        // result. Query and form values are URL-encoded with spaces as + and slashes as %2f. Names
        // and paths in replies arrive percent-encoded and are decoded, so a%20b.txt becomes a
        // b.txt.
        var cases = new (Func<Task<object>> Call, string Method, string Url, string ContentType, string Body, string Reply, Action<object> Check)[]
        {
            (() => Run(new GetMetadata("p 1", "a/b")), "GET",
                "/meta?pid=p+1&path=a%2fb&fields=id,name,parent_id,ctime,size,type,mtime,path,readable,writable,mhash,chash,nhash,mohash", Form, "",
                """{"id":"p 1","name":"a%20b.txt","path":"%2Fx%2Fa%20b.txt","parent_id":"root","size":5,"mtime":1700000000,"type":"file"}""",
                r => Assert.Equivalent(new { Name = "a b.txt", Path = "/x/a b.txt", ParentPid = "root", Size = 5L, ModificationTime = 1700000000L }, r)),
            (() => Run(new CreateShare("/docs/a b", 60, true, "pw")), "POST", "/share", Form,
                "path=%2fdocs%2fa+b&ttl=60&writable=true&password=pw",
                """{"id":"s1","path":"/docs/a b","writable":true,"ttl":60}""",
                r => Assert.Equivalent(new { Id = "s1", Writable = true, TTL = 60.0 }, r)),
            (() => Run(new UpdateShare("s1", 30)), "PUT", "/share", Form, "id=s1&ttl=30", """{"id":"s1"}""",
                r => Assert.Equal("s1", ((GetShareResponse)r).Id)),
            (() => Run(new DeleteSharelink("l 1")), "DELETE", "/sharelink", Form, "id=l+1", "gone",
                r => Assert.Equal("gone", r)),
            (() => Run(new PatchMetadata("p1", 1700000000)), "PATCH", "/meta", Form, "pid=p1&mtime=1700000000", "",
                r => Assert.IsType<FileResponse>(r)),
            (() => Run(new MarkMultifolder("/a b")), "PUT", "/syncedfolder", Form, "path=%2fa+b", "", r => Assert.Equal(true, r)),
            (() => Run(new PutFileFromBufferByPid("d1", "n 1.txt", "abc"u8.ToArray(), mtime, mtime.AddHours(1))), "PUT",
                "/file?dir_id=d1&name=n+1.txt&mtime=1704164645&parent_mtime=1704168245", "application/octet-stream", "abc",
                """{"id":"f1","parent_id":"d1","name":"n 1.txt","size":3,"type":"file"}""",
                r => Assert.Equivalent(new { Id = "f1", ParentId = "d1", Size = 3L }, r)),
            (() => Run(new GetFileByPid(CancellationToken.None, "f1", 2, 5)), "GET", "/file?pid=f1", Form, "", "cdef",
                r => Assert.Equal("cdef"u8.ToArray(), (byte[])r)),
            (() => Run(new GetDirInfoByPath("/docs", 5000, true)), "GET",
                "/dir?path=%2fdocs&offset=5000&members=dirs&fields=id,name,parent_id,path,type,size,ctime,mtime,readable,writable,mhash,chash,nhash,member_count,members",
                Form, "", """{"id":"d","type":"dir","members":[{"id":"m","name":"x","type":"dir"}]}""",
                r => Assert.True(((GetDirInfoResponse)r).Members.Single().TypeIsDir)),
            (() => Run(new CreateDirByPidAndPath("d1", "new dir", mtime, mtime)), "POST", "/dir", Form,
                "parent_id=d1&name=new+dir&mtime=1704164645&parent_mtime=1704164645", """{"id":"d2","parent_id":"d1","type":"dir"}""",
                r => Assert.Equal("d2", ((GetDirInfoResponse)r).Id)),
            (() => Run(new FilesystemDeleteByPath(["/a", "/b c"])), "DELETE", "/filesystem", Form, "path=%2fa&path=%2fb+c", "",
                r => Assert.Equal(true, r)),
            (() => Run(new GetAllSharelink()), "GET",
                "/sharelink?fields=id,name,path,status,type,uri,created,count,last_modified,maxcount,status,ttl,has_password,password,pid,size", Form, "",
                """[{"id":"l1","name":"a%20b","path":"%2Fa%20b","count":2,"maxcount":5}]""",
                r => Assert.Equivalent(new { Name = "a b", Path = "/a b", SuccessfulDownloads = 2L, MaxDownloads = 5L }, ((GetSharelinkResponse[])r).Single())),
        };

        // Every row gets a fresh reply and an empty request log, so the single request found
        // afterwards belongs to that call.
        foreach (var c in cases)
        {
            api.Reply = _ => (200, c.Reply);
            api.Requests.Clear();
            c.Check(await c.Call());

            var request = Assert.Single(api.Requests);
            Assert.Equal((c.Method, c.Url, c.Body), (request.Method, request.PathAndQuery, request.Text));
            Assert.Equal(c.ContentType, request.ContentType);
            // Only the ranged download, GetFileByPid with 2 and 5, sends a Range header, as
            // bytes=2-5; every other call sends none.
            Assert.Equal(request.PathAndQuery == "/file?pid=f1" ? "bytes=2-5" : null, request.Range);
            Assert.Equal("Bearer " + Convert.ToBase64String("tok"u8.ToArray()), request.Authorization);
        }
    }

    /// <summary>
    /// 500 and 503 map to different API states but both become ServerError, and 507 becomes
    /// InsufficientDiscSpace.
    /// </summary>
    [Theory]
    [InlineData(400, ApiErrorState.BadRequest, OperationExecutionError.BadRequest)]
    [InlineData(401, ApiErrorState.NotAuthorized, OperationExecutionError.NotAuthorized)]
    [InlineData(403, ApiErrorState.AccessDenied, OperationExecutionError.AccessDenied)]
    [InlineData(404, ApiErrorState.NotFound, OperationExecutionError.NotFound)]
    [InlineData(409, ApiErrorState.Conflict, OperationExecutionError.Conflict)]
    [InlineData(500, ApiErrorState.ApiNotAvailable, OperationExecutionError.ServerError)]
    [InlineData(503, ApiErrorState.ServiceNotAvailable, OperationExecutionError.ServerError)]
    [InlineData(507, ApiErrorState.InsufficientStorage, OperationExecutionError.InsufficientDiscSpace)]
    [InlineData(0, ApiErrorState.ServiceNotAvailable, OperationExecutionError.ServerError)]
    public async Task A_failed_call_maps_to_its_error_state(int status, ApiErrorState state, OperationExecutionError error)
    {
        using var api = new LocalApi();
        api.Reply = _ => (status, "");
        // With the listener closed the call cannot connect. The resulting WebException carries
        // status 0 and must map to ServiceNotAvailable, like a 503.
        if (status == 0)
        {
            api.Dispose();
        }

        var exception = await Assert.ThrowsAsync<WebException>(() => Run(new GetZoneInfo()));

        // ToApiException reads the state and HTTP status out of the WebException, and
        // ToOperationExecutionError maps that state further.
        var apiException = exception.ToApiException();
        Assert.Equal((state, status), (apiException.ApiError, apiException.HttpStatusCode));
        Assert.Equal(error, apiException.ApiError.ToOperationExecutionError());
    }

    /// <summary>A download the caller cancels ends as cancelled (the restore tree's cancel), not as a failed request.</summary>
    [Fact]
    public async Task A_cancelled_download_ends_in_OperationCanceledException()
    {
        using var api = new LocalApi();
        api.Reply = _ => (200, "abc");
        // The token is cancelled before the call starts. Even though the server would answer 200,
        // the call must end in OperationCanceledException or a subtype.
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => Run(new GetFileByPath(new CancellationToken(true), "/a.txt")));
    }
}
