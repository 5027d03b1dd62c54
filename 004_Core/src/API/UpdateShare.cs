/*
 * Updates an existing share with a PUT to the share endpoint. The constructors choose between a
 * full update and a TTL-only update. ExecuteAsync turns the chosen fields into form parameters,
 * writes them into the request and returns what HandleAsyncResponse yields as a GetShareResponse.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Core.API
{
    public class UpdateShare : BaseMethod<GetShareResponse>
    {
        public override async Task<GetShareResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(ShareId, "shareId");
            // id and ttl are sent every time; a null TtlInSeconds formats as an empty string, so
            // the request carries "ttl=" with no value, while 3600 is sent as "3600".
            List<KeyValuePair<string, string>> getParameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("id", ShareId),
                new KeyValuePair<string, string>("ttl", TtlInSeconds.ToString()),
            };

            // A TTL-only update stops here, so the null Password left by the two-argument
            // constructor is never sent.
            if (!OnlyTtlUpdate)
            {
                if (!string.IsNullOrWhiteSpace(ShareKeyBase64Encoded))
                {
                    getParameters.Add(new("sharekey", ShareKeyBase64Encoded));
                }

                // When HasPassword is false, an empty password is sent even if Password holds
                // text.
                getParameters.Add(new KeyValuePair<string, string>("password", HasPassword ? Password : string.Empty));
                // The first constructor leaves Writable at false, so a full update built with it
                // sends writable=false.
                getParameters.Add(new KeyValuePair<string, string>("writable", Writable.ToString().ToLower()));
            }

            HttpWebRequest request = CreateRequest();
            AddParametersAsPostDataToRequest(getParameters, request);

            return await HandleAsyncResponse(request);
        }

        public string ShareId { get; }
        public double? TtlInSeconds { get; }
        public string Password { get; }
        public bool HasPassword { get; }
        public string ShareKeyBase64Encoded { get; }
        public bool OnlyTtlUpdate { get; }
        public bool Writable { get; }

        public UpdateShare(string shareId, double? ttlInSeconds, string password, bool hasPassword,
                string shareKeyBase64Encoded = "")
        {
            ShareId = shareId;
            TtlInSeconds = ttlInSeconds;
            Password = password;
            HasPassword = hasPassword;
            ShareKeyBase64Encoded = shareKeyBase64Encoded;
            OnlyTtlUpdate = false;
        }

        /// <summary>
        /// Chains with an empty share key, so an update built this way never sends sharekey.
        /// </summary>
        public UpdateShare(string shareId, double? ttlInSeconds, string password, bool hasPassword, bool writable) : this(shareId, ttlInSeconds, password, hasPassword, "")
        {
            Writable = writable;
        }

        public UpdateShare(string shareId, double? ttlInSeconds)
        {
            ShareId = shareId;
            TtlInSeconds = ttlInSeconds;
            OnlyTtlUpdate = true;
        }

        public override string ApiUrl => $"{FenbeNixApiParams.ApiUri}/share";

        public override HttpMethod HttpMethod => HttpMethod.Put;
    }
}
