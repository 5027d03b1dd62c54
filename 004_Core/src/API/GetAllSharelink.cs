/*
 * Lists every share link with a GET to /sharelink carrying a fields list, then decodes each link's
 * Name and Path with HttpUtility.UrlDecode before returning the same array.
 */
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace Core.API
{
    public class GetAllSharelink : BaseMethod<GetSharelinkResponse[]>
    {
        public override async Task<GetSharelinkResponse[]> ExecuteAsync()
        {
            HttpWebRequest request = CreateRequest();
            var response = await HandleAsyncResponse(request);

            // Decoding changes the objects inside the array, so callers receive decoded values
            // without any copy being made.
            foreach (var result in response)
            {
                result.Name = HttpUtility.UrlDecode(result.Name);
                result.Path = HttpUtility.UrlDecode(result.Path);
            }

            return response;
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + 
            $"/sharelink?fields=id,name,path,status,type,uri,created,count,last_modified,maxcount,status,ttl,has_password,password,pid,size";

        public override HttpMethod HttpMethod => HttpMethod.Get;
    }
}
