/*
 * Data contract for one share record returned by the API. The DataMember names map each property
 * to its snake_case JSON key, and the debugger view shows Id, Path and Pid.
 */
using System.Runtime.Serialization;

namespace Core.API
{
    [DataContract]
    [System.Diagnostics.DebuggerDisplay("Id = {Id}, Path = {Path}, Pid = {Pid}")]
    public class GetShareResponse
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "pid")]
        public string Pid { get; set; }

        [DataMember(Name = "file_type")]
        public string FileType { get; set; }

        /// <summary>
        /// Whether the share is protected is carried by this flag; Password is a separate member
        /// that holds the password text.
        /// </summary>
        [DataMember(Name = "has_password")]
        public bool HasPassword { get; set; }

        [DataMember(Name = "password")]
        public string Password { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }

        /// <summary>
        /// The number in seconds before the shared directory's link expires.
        /// If the Link is not available for download (invalid), the value is -1 or null.
        /// </summary>
        [DataMember(Name = "ttl")]
        public double? TTL { get; set; }

        [DataMember(Name = "uri")]
        public string Uri { get; set; }

        /// <summary>
        /// Created, ValidUntil and LastModified are kept as raw long values; this class does no
        /// conversion on them.
        /// </summary>
        [DataMember(Name = "created")]
        public long Created { get; set; }
        
        [DataMember(Name = "valid_until")]
        public long ValidUntil { get; set; }
        /// <summary>
        /// Stored as a long, so sizes beyond the int range fit without overflow.
        /// </summary>
        [DataMember(Name = "size")]
        public long Size { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
        [DataMember(Name = "last_modified")]
        public long LastModified { get; set; }
        /// <summary>
        /// Mirrors the writable flag that UpdateShare sends as lowercase true or false.
        /// </summary>
        [DataMember(Name = "writable")]
        public bool Writable { get; set; }
    }
}
