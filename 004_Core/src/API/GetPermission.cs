using System;
using System.Runtime.Serialization;
using Core.Extensions;
using NLog;

namespace Core.API
{
    /// <summary>
    /// Reads the current user's read and write rights on a path.
    /// </summary>
    public class GetPermission : BaseMethod<GetPermissionResponse>
    {
        public string Path { get; }

        public GetPermission(string path)
        {
            Guard.ArgumentNull(path, nameof(path));

            Path = path;
        }

        /// <summary>
        /// The path is URL encoded, so characters such as &amp; or # do not change
        /// the query.
        /// </summary>
        public override string ApiUrl => FenbeNixApiParams.ApiUri + "/permission?path=" + Uri.EscapeDataString(Path);

        public override HttpMethod HttpMethod => HttpMethod.Get;
    }

    [DataContract]
    public class GetPermissionResponse
    {
        [DataMember(Name = "writable")]
        public bool Writable { get; set; }
        [DataMember(Name = "readable")]
        public bool Readable { get; set; }
    }
}
