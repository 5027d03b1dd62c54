/*
 * Changes an existing share link's TTL, download limit and password through a PUT to /sharelink
 * keyed by id. It then fills the response's Name from its Path via Utils.GetFileName.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Core.API
{
    public class UpdateSharelink : BaseMethod<GetSharelinkResponse>
    {
        public string SharelinkId { get; }
        public double? TtlInSeconds { get; }
        public long? MaxDownloads { get; }
        public string Password { get; }
        public bool HasPassword { get; }

        public UpdateSharelink(string sharelinkId, double? ttlInSeconds, long? maxDownloads, string password, bool hasPassword)
        {
            SharelinkId = sharelinkId;
            TtlInSeconds = ttlInSeconds;
            MaxDownloads = maxDownloads;
            Password = password;
            HasPassword = hasPassword;
        }

        public override async Task<GetSharelinkResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(SharelinkId, "sharelinkId");

            // Every field is always sent, so a null TTL or limit goes out as an empty string.
            // HasPassword decides the password value: when it is false, an empty string is sent
            // whatever Password holds, so "abc" with HasPassword false sends password="".
            IEnumerable<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("id", SharelinkId),
                new KeyValuePair<string, string>("ttl", TtlInSeconds.ToString()),
                new KeyValuePair<string, string>("maxcount", MaxDownloads.ToString()),
                new KeyValuePair<string, string>("password", HasPassword ? Password : string.Empty),
            };

            HttpWebRequest request = CreateRequest();
            AddParametersAsPostDataToRequest(parameters, request);

            GetSharelinkResponse response = await HandleAsyncResponse(request);
            // The name from the server is replaced by the one derived from Path.
            response.Name = Utils.GetFileName(response.Path);

            return response;
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/sharelink";

        public override HttpMethod HttpMethod => HttpMethod.Put;
    }
}
