/*
 * Requests a backup-scoped access token using the same refresh-token grant and endpoint as
 * GetAccessToken, plus scope=backup. This lets BackupAccessTokenProvider get a token for backup
 * and restore without replacing the main session's access token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.API;
using Core.OAuth;


namespace Pririnor.App
{
  public class GetBackupAccessToken : BaseMethod<GetAccessTokenResponse>
  {
    /// <summary>
    /// Sent as the scope field; it is the only difference from the request body that GetAccessToken
    /// sends.
    /// </summary>
    private const string BackupScope = "backup";

    public override async Task<GetAccessTokenResponse> ExecuteAsync()
    {
      // The as cast yields null when Token is missing or is another token type, and either case
      // fails the guard.
      Guard.ArgumentNull(Token as RefreshToken, "refreshToken");

      // setup post data
      var postData = new List<KeyValuePair<string, string>>
        {
          new KeyValuePair<string, string>("client_id", FenbeNixApiParams.FenbeNixASClientId),
          new KeyValuePair<string, string>("client_secret", FenbeNixApiParams.FenbeNixASClientSecret),
          new KeyValuePair<string, string>("grant_type", OAuthGrantType.RefreshToken.ConvertToString()),
          new KeyValuePair<string, string>("refresh_token", Token.ToString()),
          new KeyValuePair<string, string>("scope", BackupScope),
        };
      var request = CreateUnauthorizedRequest();
      AddParametersAsPostDataToRequest(postData, request);

      return await HandleAsyncResponse(request);
    }

    public override string ApiUrl
    {
      get { return FenbeNixApiParams.FenbeNixASOAuthUrl + "/oauth2/token"; }
    }

    public override HttpMethod HttpMethod
    {
      get { return HttpMethod.Post; }
    }
  }
}
