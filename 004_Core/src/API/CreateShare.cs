/*
 * Creates a share for a path by POSTing form fields to the /share endpoint and returns the
 * response parsed by HandleAsyncResponse. The constructor only stores values, and ExecuteAsync
 * checks the path, builds the field list, attaches it to a request from CreateRequest and awaits
 * the result.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Core.API
{
    public class CreateShare : BaseMethod<GetShareResponse>
    {
        public string Path { get; }
        public double? TtlInSeconds { get; }
        public string Password { get; }
        public string ShareKeyBase64Encoded { get; }
        public bool Writable { get; }

        /// <summary>
        /// Password and share key default to empty strings, which ExecuteAsync treats as absent and
        /// leaves out of the request.
        /// </summary>
        public CreateShare(string path, double? ttlInSeconds, bool writable, string password = "", string shareKeyBase64Encoded = "")
        {
            Path = path;
            TtlInSeconds = ttlInSeconds;
            Password = password;
            ShareKeyBase64Encoded = shareKeyBase64Encoded;
            Writable = writable;
        }

        public override async Task<GetShareResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(Path, "path");

            // A null TTL becomes an empty "ttl" value, since Nullable ToString returns "".
            // Writable becomes "true" or "false" because bool.ToString gives "True" or "False"
            // before ToLower.
            IList<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("path", Path),
                new KeyValuePair<string, string>("ttl", TtlInSeconds.ToString()),
                new KeyValuePair<string, string>("writable", Writable.ToString().ToLower())
            };

            if (!string.IsNullOrEmpty(Password))
            {
                parameters.Add(new KeyValuePair<string, string>("password", Password));
            }

            // The share key is skipped when it is null, empty or whitespace only, a looser test
            // than the password's, where "  " would still be sent.
            if (!string.IsNullOrWhiteSpace(ShareKeyBase64Encoded))
            {
                parameters.Add(new KeyValuePair<string, string>("sharekey", ShareKeyBase64Encoded));
            }

            HttpWebRequest request = CreateRequest();

            AddParametersAsPostDataToRequest(parameters, request);

            return await HandleAsyncResponse(request);
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/share";

        public override HttpMethod HttpMethod => HttpMethod.Post;
    }
}
