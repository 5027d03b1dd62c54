/*
 * Data contract for a token reply that maps expires_in, access_token, token_type, id_token and
 * refresh_token onto properties. ExpiresAfterSeconds is an int, and the debugger display shows
 * only Token and ExpiresAfterSeconds.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Core.API
{
    [DataContract]
    [DebuggerDisplay("Token = {Token}, ExpiresAfterSeconds = {ExpiresAfterSeconds}")]
    public class GetAccessTokenResponse
    {
        [DataMember(Name = "expires_in")]
        public int ExpiresAfterSeconds { get; set; }

        [DataMember(Name = "access_token")]
        public string Token { get; set; }

        [DataMember(Name = "token_type")]
        public string Type { get; set; }

        [DataMember(Name = "id_token")]
        public string IdToken { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }
    }
}
