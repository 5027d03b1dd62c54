/*
 * Exchanges a one-time OAuth authorization code for the first pair of access and refresh tokens
 * through the authorization_code grant on the token endpoint. OAuthService.Authorize runs it with
 * no token, since the code and the client credentials in the form body are the only proof sent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.API;


namespace Pririnor.App
{
  public class GetRefreshToken : BaseMethod<GetRefreshTokenResponse>
  {
    private readonly string _oAuthCode;

    public GetRefreshToken(string oAuthCode)
    {
      _oAuthCode = oAuthCode;

      // The code is checked in the constructor, so a null code is caught when the object is built
      // rather than when the request is executed.
      Guard.ArgumentNull(_oAuthCode, "code");
    }

    public override async Task<GetRefreshTokenResponse> ExecuteAsync()
    {
      // setup post data
      var postData = new List<KeyValuePair<string, string>>()
                     {
                      new KeyValuePair<string, string>("client_id", FenbeNixApiParams.FenbeNixASClientId),
                      new KeyValuePair<string, string>("client_secret", FenbeNixApiParams.FenbeNixASClientSecret),
                      new KeyValuePair<string, string>("grant_type", OAuthGrantType.AuthorizationCode.ConvertToString()),
                      new KeyValuePair<string, string>("code", _oAuthCode)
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
