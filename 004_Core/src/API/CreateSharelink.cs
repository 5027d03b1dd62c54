/*
 * Creates a download link for a file by POSTing path, type, TTL, download limit and password to
 * /sharelink, then fills the response's Name from its returned Path. Type is fixed to "file" in
 * the constructor and callers cannot set it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Core.API
{
    public class CreateSharelink : BaseMethod<GetSharelinkResponse>
    {
        public string Path { get; }
        public string Type { get; }
        public double? TtlInSeconds { get; }
        public long? MaxDownloads { get; }
        public string Password { get; }

        public CreateSharelink(string path, double? ttlInSeconds, long? maxDownloads, string password)
        {
            Path = path;
            Type = "file";
            TtlInSeconds = ttlInSeconds;
            MaxDownloads = maxDownloads;
            Password = password;
        }

        public override async Task<GetSharelinkResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(Path, "path");
            Guard.ArgumentNull(Type, "type");

            // Every field is always sent, and a null TTL or download limit becomes an empty
            // string; for example, MaxDownloads null gives maxcount="" while 5 gives "5".
            IEnumerable<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("path", Path),
                new KeyValuePair<string, string>("type", Type),
                new KeyValuePair<string, string>("ttl", TtlInSeconds.ToString()),
                new KeyValuePair<string, string>("maxcount", MaxDownloads.ToString()),
                new KeyValuePair<string, string>("password", Password),
            };

            HttpWebRequest request = CreateRequest();
            AddParametersAsPostDataToRequest(parameters, request);

            GetSharelinkResponse response = await HandleAsyncResponse(request);
            // Name is overwritten with the result of Utils.GetFileName on the server's Path, so
            // whatever name the server sent is replaced.
            response.Name = Utils.GetFileName(response.Path);

            return response;
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/sharelink";

        public override HttpMethod HttpMethod => HttpMethod.Post;
    }
}
