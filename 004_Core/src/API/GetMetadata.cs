/*
 * Fetches metadata for an item by pid or by path through a GET to /meta, then URL-decodes Name and
 * Path in the result. The constructor rejects a request that has neither key, and ApiUrl decides
 * which key leads the query.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace Core.API
{
    public class GetMetadata : BaseMethod<GetMetadataResponse>
    {
        public string Pid { get; }
        public string Path { get; }

        public GetMetadata(string pid, string path = "")
        {
            Pid = pid;
            Path = path;

            // With the default path "", a null or empty pid alone is enough to throw
            // NotSupportedException here, before any request is made.
            if (string.IsNullOrEmpty(pid) && string.IsNullOrEmpty(path))
            {
                throw new NotSupportedException("Either a valid Pid or valid Path mus be provided!");
            }
        }

        public override async Task<GetMetadataResponse> ExecuteAsync()
        {
            HttpWebRequest request = CreateRequest();
            var response = await HandleAsyncResponse(request);
            response.Name = HttpUtility.UrlDecode(response.Name);
            response.Path = HttpUtility.UrlDecode(response.Path);
            return response;
        }
        public override string ApiUrl
        {
            get
            {
                // A pid wins over a path. For example, pid "a1" with path "/x y" gives
                // "/meta?pid=a1&path=%2fx+y&fields=...", because UrlEncode writes '/' as %2f and a
                // space as '+'.
                if (!string.IsNullOrEmpty(Pid))
                {
                    // When a pid is given, the path is sent URL-encoded as a second key next to it.
                    var pathQuery = string.IsNullOrWhiteSpace(Path) ? "" : $"&path={HttpUtility.UrlEncode(Path)}";

                    return FenbeNixApiParams.ApiUri + $"/meta?pid={HttpUtility.UrlEncode(Pid)}{pathQuery}&fields=id,name,parent_id,ctime,size,type,mtime,path,readable,writable,mhash,chash,nhash,mohash";
                }

                // This is reached only without a pid, so the constructor check guarantees that
                // Path is non-empty here.
                return FenbeNixApiParams.ApiUri + $"/meta?path={HttpUtility.UrlEncode(Path)}&fields=id,name,parent_id,ctime,size,type,mtime,path,readable,writable,mhash,chash,nhash,mohash";
            }
        }

        public override HttpMethod HttpMethod => HttpMethod.Get;
    }
}
