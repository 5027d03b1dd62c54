/*
 * Deletes a share link by id with a DELETE request to /sharelink that carries the id as form data,
 * and returns the response body text. Errors are logged with the class name and rethrown
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using NLog;

namespace Core.API
{
    public class DeleteSharelink : BaseMethod<string>
    {
        public string SharelinkId { get; }

        public DeleteSharelink(string sharelinkId)
        {
            SharelinkId = sharelinkId;
        }

        public override async Task<string> ExecuteAsync()
        {
            Guard.ArgumentNull(SharelinkId, "sharelinkId");

            IEnumerable<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("id", SharelinkId),
            };

            HttpWebRequest request = CreateRequest();
            AddParametersAsPostDataToRequest(parameters, request);

            // The body is kept in a local and returned after the try block, so finally has already
            // closed the reader when the method returns. If an exception is thrown it is rethrown,
            // and the return is never reached.
            string responseString = null;
            StreamReader responseReader = null;

            try
            {
                using var response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);
                Stream responseStream = response.GetResponseStream();
                responseReader = new StreamReader(responseStream);
                responseString = responseReader.ReadToEnd();
            }
            catch (WebException exception)
            {
                // typeof(DeleteSharelink).Name evaluates to "DeleteSharelink", so messages read
                // like "Web Exception in DeleteSharelink".
                Log.Error("Web Exception in " + typeof(DeleteSharelink).Name, exception);
                throw;
            }
            catch (SerializationException exception)
            {
                Log.Error("Serialization Exception in " + typeof(DeleteSharelink).Name, exception);
                throw;
            }
            catch (Exception exception)
            {
                Log.Error("Unknown Exception in " + typeof(DeleteSharelink).Name, exception);
                throw;
            }
            finally
            {
                // The null-conditional close covers a failure before the reader exists, for
                // example when GetResponseAsync throws.
                responseReader?.Close();
            }

            return responseString;
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/sharelink";

        public override HttpMethod HttpMethod => HttpMethod.Delete;
    }
}
