/*
 * Asks the OAuth server to revoke a refresh token by sending the client credentials, the token
 * text and type=refresh to the revoke endpoint. OAuthService.RevokeTokens builds it with the
 * stored refresh token and runs it with the current access token. A true result only means the
 * request completed without an exception. Failures are logged under this class's name and
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Core.API;
using Core.OAuth;


namespace Pririnor.App
{
  public class RevokeRefreshToken : BaseMethod<bool>
  {
    private readonly string _refreshToken;

    public RevokeRefreshToken(string refreshToken)
    {
      _refreshToken = refreshToken;
    }

    public override async Task<bool> ExecuteAsync()
    {
      // The token is checked only here, when the request runs, and not when the object is
      // constructed.
      Guard.ArgumentNull(_refreshToken, "refreshToken");

      // setup post data
      var postData = new List<KeyValuePair<string, string>>
                   {
                    new KeyValuePair<string, string>("client_id", FenbeNixApiParams.FenbeNixASClientId),
                    new KeyValuePair<string, string>("client_secret", FenbeNixApiParams.FenbeNixASClientSecret),
                    new KeyValuePair<string, string>("token", _refreshToken),
                    new KeyValuePair<string, string>("type", "refresh")
                   };

      // CreateRequest is used here, unlike the grant requests that use CreateUnauthorizedRequest.
      HttpWebRequest request = CreateRequest();
      AddParametersAsPostDataToRequest(postData, request);
      StreamReader responseReader = null;
      try
      {
        // An error status from the server surfaces as a WebException, which the catch below logs
        // and rethrows.
        using (HttpWebResponse httpWebResponse = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false))
        {
          Stream streamResponse = httpWebResponse.GetResponseStream();
          responseReader = new StreamReader(streamResponse);
        }
      }
      catch (SerializationException serializationException)
      {
        Log.Error("Serialization Exception in " + typeof(RevokeRefreshToken).Name, serializationException);
        throw;
      }
      catch (WebException webException)
      {
        Log.Error("Web Exception in " + typeof(RevokeRefreshToken).Name, webException);
        throw;
      }
      catch (Exception exception)
      {
        Log.Error("Unknown Exception in " + typeof(RevokeRefreshToken).Name, exception);
        throw;
      }
      finally
      {
        responseReader?.Close();
        responseReader?.Dispose();
      }

      return true;
    }

    public override string ApiUrl
    {
      get { return FenbeNixApiParams.FenbeNixASOAuthUrl + "/oauth2/revoke"; }
    }

    public override HttpMethod HttpMethod
    {
      get { return HttpMethod.Post; }
    }
  }
}
