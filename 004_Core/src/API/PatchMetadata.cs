/*
 * Sets a file's modification time by sending pid and mtime in a PATCH to /meta, and returns an
 * empty FileResponse once the server answers. The body is written here by hand instead of through
 * AddParametersAsPostDataToRequest.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Core.Extensions;

namespace Core.API
{
    public class PatchMetadata : BaseMethod<FileResponse>
    {
        public string Pid { get; set; }

        public long Mtime { get; set; }

        public PatchMetadata(string pid, long dateTime)
        {
            Pid = pid;
            Mtime = dateTime;
        }

        public override async Task<FileResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(Pid, "pid");
            Guard.ArgumentNull(Mtime, "mtime");

            IList<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("pid", Pid)
            };
            // Convert.ToInt32 throws OverflowException for an Mtime above 2147483647, so the value
            // must fit in an int.
            parameters.Add(new KeyValuePair<string, string>("mtime", Convert.ToInt32(Mtime).ToString()));
            HttpWebRequest request = CreateRequest();

            string postData = Utils.BuildPostArgs(parameters, false);
            // ContentLength is the UTF-8 byte count, not the string length, and it must be set
            // before the request stream is opened.
            var data = Encoding.UTF8.GetBytes(postData);

            request.ContentLength = data.Length;
            // Writing happens before the try block, so a failure while sending is not logged by
            // this method.
            Stream stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();

            try
            {
                using var response = await request.GetResponseAsync().ConfigureAwait(false);

                return new FileResponse();
            }
            catch (WebException exception)
            {
                // Only a 404 is logged here, and other web errors are rethrown without a log
                // entry.
                if (exception.HasStatusCode(HttpStatusCode.NotFound))
                {
                    Log.Error("Web Exception in " + typeof(PatchMetadata).Name, exception);
                }
                throw;
            }
            catch (Exception exception)
            {
                Log.Error("Unknown Exception in " + typeof(PatchMetadata).Name, exception);
                throw;
            }
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/meta";
        
        public override HttpMethod HttpMethod => HttpMethod.Patch;
    }
}
