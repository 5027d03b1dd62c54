/*
 * Data contract for a share token reply: the access token, its expiry in seconds, the share's root
 * name, the token type and the share key. Each is read from the key named in its DataMember
 * attribute.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Core.API
{
    [DataContract]
    [DebuggerDisplay("Id = {Id}, ExpiresAfterSeconds = {ExpiresAfterSeconds}")]
    public class GetShareTokenResponse
    {
        [DataMember(Name = "expires_in")]
        public int ExpiresAfterSeconds { get; set; }

        [DataMember(Name = "access_token")]
        public string Token { get; set; }

        [DataMember(Name = "root_name")]
        public string RootName { get; set; }

        [DataMember(Name = "token_type")]
        public string Type { get; set; }

        [DataMember(Name = "sharekey")]
        public string ShareKey { get; set; }
    }
}
