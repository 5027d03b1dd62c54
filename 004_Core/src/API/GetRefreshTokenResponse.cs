/*
 * Data contract for a refresh token reply, mapping alias, expires_in, refresh_token, access_token,
 * token_type and id_token onto properties. Unlike GetAccessTokenResponse, the access token is
 * named AccessToken and an alias is included, and the debugger display shows both tokens and the
 * expiry.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace Core.API
{
    [DataContract]
    [DebuggerDisplay("RefreshToken = {RefreshToken}, AccessToken = {AccessToken}, ExpiresAfterSeconds = {ExpiresAfterSeconds}")]
    public class GetRefreshTokenResponse
    {
        [DataMember(Name = "alias")]
        public string Alias { get; set; }

        [DataMember(Name = "expires_in")]
        public int ExpiresAfterSeconds { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "token_type")]
        public string Type { get; set; }

        [DataMember(Name = "id_token")]
        public string IdToken { get; set; }
    }
}
