/*
 * Lists all shares with a GET to /share that names the fields to return, then URL-decodes each
 * share's Path and Name in place.
 */
using System.Net;
using System.Threading.Tasks;
using System.Web;

namespace Core.API
{
    public class GetAllShare : BaseMethod<GetShareResponse[]>
    {
        public override async Task<GetShareResponse[]> ExecuteAsync()
        {
            HttpWebRequest request = CreateRequest();
            var response = await HandleAsyncResponse(request);

            // HttpUtility.UrlDecode turns "%20" and "+" into spaces, so "My+Docs%2fa" becomes "My
            // Docs/a". An empty array leaves the loop unrun.
            for (int i = 0; i < response.Length; i++)
            {
                var result = response[i];
                result.Path = HttpUtility.UrlDecode(result.Path);
                result.Name = HttpUtility.UrlDecode(result.Name);
            }

            return response;
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + $"/share?fields=id,pid,path,file_type,has_password,password,status,ttl,uri,last_modified,valid_until,created,size,name,writable";

        public override HttpMethod HttpMethod => HttpMethod.Get;
    }
}
