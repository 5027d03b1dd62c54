/*
 * Unmarks a multifolder by sending a DELETE to the syncedfolder endpoint, with the folder's path
 * as its only form field. ExecuteAsync rejects a null path, builds the request through the base
 * class, writes the body, then awaits the response.
 */
using Common;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Core.API.SyncedFolder
{
    public class UnmarkMultifolder : BaseMethod<bool>
    {
        public UnmarkMultifolder(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public override async Task<bool> ExecuteAsync()
        {
            Guard.ArgumentNull(Path, "path");

            List<KeyValuePair<string, string>> getParameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("path", Path)
            };

            HttpWebRequest request = CreateRequest();
            AddParametersAsPostDataToRequest(getParameters, request);

            // Any successful response yields true without the body being read; an error status
            // surfaces as an exception from GetResponseAsync, not as false.
            using (var response = await request.GetResponseAsync())
            {
                return true;
            }
        }

        public override string ApiUrl => $"{FenbeNixApiParams.ApiUri}/syncedfolder";
        public override HttpMethod HttpMethod => (HttpMethod.Delete);
    }
}
