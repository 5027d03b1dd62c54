/*
 * Uploads a stream as a file by a PUT to /file, naming the target directory and file name in the
 * query and sending the stream's bytes as the body. It returns an empty FileResponse once the
 * server answers, and the caller keeps the stream, which is never closed here.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web;
using Core.Extensions;
using NLog;
using Utils = Core.API.Utils;

namespace Core.API
{
    public class PutFileFromStream : BaseMethod<FileResponse>
    {
        private readonly Stream _stream;
        private readonly string _path;
        private readonly string _name;

        public PutFileFromStream(string name, Stream fileStream, string path)
        {
            _name = name;
            _stream = fileStream;
            _path = path;
        }

        public override async Task<FileResponse> ExecuteAsync()
        {
            Guard.ArgumentNull(_path, "path");
            Guard.ArgumentNull(_name, "name");
            Guard.ArgumentNull(_stream, "stream");
            
            // Both values are URL-encoded into the {0} and {1} slots. For example, path "/a b" and
            // name "c&d.txt" give "dir=%2fa+b&name=c%26d.txt".
            Uri uri = new(string.Format(ApiUrl, HttpUtility.UrlEncode(_path), HttpUtility.UrlEncode(_name)), UriKind.Absolute);

            HttpWebRequest request = CreateRequest(uri);
            request.ContentType = "application/octet-stream";
            // With write buffering off, the body goes straight to the connection, which is why
            // ContentLength has to be set before copying.
            request.AllowWriteStreamBuffering = false;
            request.KeepAlive = false;
            // Both timeouts are in milliseconds, and 1000000000 ms is about 11.6 days.
            request.Timeout = 1000000000;
            request.ReadWriteTimeout = 1000000000;

            try
            {
                // Length needs a seekable stream. A stream without it throws
                // NotSupportedException, which the last catch logs and rethrows.
                request.ContentLength = _stream.Length;
                _stream.CopyTo(request.GetRequestStream());

                using var response = (HttpWebResponse)await request.GetResponseAsync().ConfigureAwait(false);

                return new FileResponse();
            }
            catch (WebException exception)
            {
                Log.Error("WebException in " + typeof(PutFileFromStream).Name, exception);
                throw;
            }
            catch (SerializationException exception)
            {
                Log.Error("Serialization Exception in " + typeof(PutFileFromStream).Name, exception);
                throw;
            }
            catch (Exception exception)
            {
                Log.Error("Unknown Exception in " + typeof(PutFileFromStream).Name, exception);
                throw;
            }
        }

        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/file?dir={0}&name={1}";

        public override HttpMethod HttpMethod => HttpMethod.Put;
    }
}
