/*
 * Removes a share by sending its id as form data in a DELETE request to /share and returns the raw
 * response body as a string rather than a parsed object. Any failure is logged through NLog and
 * rethrown.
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
    public class DeleteShare : BaseMethod<string>
    {
        public string ShareId { get; }

        public DeleteShare(string shareId)
        {
            ShareId = shareId;
        }

        public override async Task<string> ExecuteAsync()
        {
            Guard.ArgumentNull(ShareId, "shareId");

            IEnumerable<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("id", ShareId),
            };
            HttpWebRequest request = CreateRequest();
            AddParametersAsPostDataToRequest(parameters, request);

            StreamReader responseReader = null;

            // Each catch logs a message for its exception type and rethrows with throw;, which
            // keeps the original stack trace. The general Exception catch must stay last, or C#
            // rejects the more specific catches placed after it.
            try
            {
                // The using declaration disposes the response when the try block ends.
                // ConfigureAwait(false) keeps the continuation off the caller's synchronization
                // context.
                using var response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);
                Stream responseStream = response.GetResponseStream();
                responseReader = new StreamReader(responseStream);
                // ReadToEnd reads the whole body synchronously, and the reader is closed in
                // finally whether this line returns or throws.
                return responseReader.ReadToEnd();
            }
            catch (WebException exception)
            {
                Log.Error("Web exception: Failed to delete share folder", exception);
                throw;
            }
            catch (SerializationException exception)
            {
                Log.Error("Serialiazion exception: Failed to delete share folder", exception);
                throw;
            }
            catch (Exception exception)
            {
                Log.Error("Failed to delete share folder", exception);
                throw;
            }
            finally
            {
                responseReader?.Close();
            }
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/share";

        public override HttpMethod HttpMethod => HttpMethod.Delete;
    }
}
