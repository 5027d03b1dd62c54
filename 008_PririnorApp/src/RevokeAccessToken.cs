/*
 * Asks the OAuth server to revoke an access token by posting the client credentials, the token and
 * type=access to the revoke endpoint. The response body is not parsed, so true only means the
 * server answered without an exception. Every failure is logged with this class's name and
 * rethrown to the caller.
 */
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Core.API;
using Core.OAuth;
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;


namespace Pririnor.App
{
    public class RevokeAccessToken : BaseMethod<bool>
  {
    public override async Task<bool> ExecuteAsync()
    {
      var postData = new List<KeyValuePair<string, string>>
                   {
                    new KeyValuePair<string, string>("client_id", FenbeNixApiParams.FenbeNixASClientId),
                    new KeyValuePair<string, string>("client_secret", FenbeNixApiParams.FenbeNixASClientSecret),
                    new KeyValuePair<string, string>("token", Token.ToString()),
                    new KeyValuePair<string, string>("type", "access")
                   };

      // Unlike the token grant requests, this one is built with CreateRequest rather than
      // CreateUnauthorizedRequest.
      var request = CreateRequest();
      AddParametersAsPostDataToRequest(postData, request);

      StreamReader responseReader = null;
      try
      {
        // GetResponseAsync throws WebException for error status codes, so reaching the end of this
        // block means the server accepted the request.
        using (var httpWebResponse = (HttpWebResponse) await request.GetResponseAsync().ConfigureAwait(false))
        {
          Stream streamResponse = httpWebResponse.GetResponseStream();
          responseReader = new StreamReader(streamResponse);
        }
      }
      catch (SerializationException serializationException)
      {
        Log.Error("Serialization Exception in " + typeof(RevokeAccessToken).Name, serializationException);
        throw;
      }
      catch (WebException webException)
      {
        Log.Error("Web Exception in " + typeof(RevokeAccessToken).Name, webException);
        throw;
      }
      catch (Exception exception)
      {
        Log.Error("Unknown Exception in " + typeof(RevokeAccessToken).Name, exception);
        throw;
      }
      finally
      {
        // The reader is null if the request failed before the reader was created, so only a reader
        // that exists is closed.
        if (responseReader != null)
        {
          responseReader.Close();
          responseReader.Dispose();
        }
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
