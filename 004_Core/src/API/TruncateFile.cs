/*
 * Sets a file's size through a POST to /file/truncate, sending pid, the new size and a
 * modification time, and returns the parsed FileResponse.
 */
using System.Net;
using System.Threading.Tasks;
using Core.Utils;
using System;
using System.Collections.Generic;

namespace Core.API
{
    public class TruncateFile : BaseMethod<FileResponse>
    {
        public string Pid { get; }
        public long Size { get; }
        public DateTime Mtime { get; }

        public TruncateFile(string pid, long size, DateTime mtime)
        {
            Pid = pid;
            Size = size;
            Mtime = mtime;
        }

        public override async Task<FileResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(Pid, "pid");
            Guard.ArgumentNull(Size, "size");
            Guard.ArgumentNull(Mtime, "mtime");

            // DateTimeConverter.ToUnixTimestamp turns Mtime into a Unix timestamp before it is
            // sent as text.
            var mtime = DateTimeConverter.ToUnixTimestamp(Mtime);

            // Size goes out in decimal, so 1048576 becomes "1048576". A size of 0 is sent as "0"
            // and is not treated as missing.
            IEnumerable<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("pid", Pid),
                new KeyValuePair<string, string>("size", Convert.ToString(Size)),
                new KeyValuePair<string, string>("mtime", mtime.ToString()),
            };

            HttpWebRequest request = CreateRequest();
            AddParametersAsPostDataToRequest(parameters, request);

            return await HandleAsyncResponse(request);
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file/truncate";

        public override HttpMethod HttpMethod => HttpMethod.Post;
    }
}
