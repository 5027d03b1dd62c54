/*
 * Builds the refresh-token grant POST to the OAuth token endpoint and returns the parsed
 * GetAccessTokenResponse, which OAuthService uses to renew both its access token and its refresh
 * token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.API;


namespace Pririnor.App
{
  public class GetAccessToken : BaseMethod<GetAccessTokenResponse>
  {
    public override async Task<GetAccessTokenResponse> ExecuteAsync()
    {
      // The as cast yields null both when Token is absent and when it is not a RefreshToken, so
      // either case hits the guard.
      Guard.ArgumentNull(Token as RefreshToken, "refreshToken");

      // setup post data
      var postData = new List<KeyValuePair<string, string>>
      {
        new KeyValuePair<string, string>("client_id", FenbeNixApiParams.FenbeNixASClientId),
        new KeyValuePair<string, string>("client_secret", FenbeNixApiParams.FenbeNixASClientSecret),
        new KeyValuePair<string, string>("grant_type", OAuthGrantType.RefreshToken.ConvertToString()),
        new KeyValuePair<string, string>("refresh_token", Token.ToString())
      };
      // The caller proves itself through client_id, client_secret and refresh_token in the form
      // body, sent on a request from CreateUnauthorizedRequest.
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
