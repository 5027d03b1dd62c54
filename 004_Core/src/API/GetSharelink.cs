/*
 * Fetches one share link by id with a GET to /sharelink and URL-decodes its Name and Path. The id
 * is checked only in ExecuteAsync, so a link object can be built with a null id and fails only
 * when it runs.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace Core.API
{
    public class GetSharelink : BaseMethod<GetSharelinkResponse>
    {
        public string SharelinkId { get; }

        public GetSharelink(string sharelinkId)
        {
            SharelinkId = sharelinkId;
        }

        public override async Task<GetSharelinkResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(SharelinkId, "sharelinkId");

            HttpWebRequest request = CreateRequest();
            var response = await HandleAsyncResponse(request);
            
            // A null response is passed back unchanged instead of being decoded, so callers must
            // handle null.
            if (response != null)
            {
                response.Name = HttpUtility.UrlDecode(response.Name);
                response.Path = HttpUtility.UrlDecode(response.Path);
            }

            return response;
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + $"/sharelink?id={SharelinkId}&fields=id,name,path,status,type,uri,created,count,last_modified,maxcount,status,ttl,has_password,password,pid";

        public override HttpMethod HttpMethod => HttpMethod.Get;
    }
}
