/*
 * Data contracts for the current user's profile. UserInfo holds the account fields plus a nested
 * UserInfoProtocols that has one flag per access protocol. Its ten DataMember names match the ten
 * fields that GetUserInfo requests in its query string.
 */
using System.Runtime.Serialization;

namespace Core.API
{
    [DataContract]
    [System.Diagnostics.DebuggerDisplay("Alias = {Alias}, IsAdmin = {IsAdmin}, IsOwner = {IsOwner}")]
    public class UserInfo
    {
        [DataMember(Name = "account")]
        public string Account { get; set; }

        [DataMember(Name = "alias")]
        public string Alias { get; set; }

        [DataMember(Name = "descr")]
        public string Description { get; set; }

        [DataMember(Name = "email")]
        public string Email { get; set; }

        [DataMember(Name = "encrypted")]
        public bool Encrypted { get; set; }

        [DataMember(Name = "home")]
        public string Home { get; set; }

        [DataMember(Name = "home_id")]
        public string HomeId { get; set; }

        [DataMember(Name = "is_admin")]
        public bool IsAdmin { get; set; }

        [DataMember(Name = "is_owner")]
        public bool IsOwner { get; set; }

        /// <summary>
        /// A newly constructed UserInfo starts with a protocols object whose flags are all false,
        /// so Protocols is not null before any data is assigned.
        /// </summary>
        [DataMember(Name = "protocols")]
        public UserInfoProtocols Protocols { get; set; } = new UserInfoProtocols();
    }

    /// <summary>
    /// Each flag maps one JSON key inside the protocols object; any flag not set stays at the bool
    /// default of false.
    /// </summary>
    [DataContract]
    public class UserInfoProtocols
    {
        [DataMember(Name = "cifs")]
        public bool Cifs { get; set; }

        [DataMember(Name = "ftp")]
        public bool Ftp { get; set; }

        [DataMember(Name = "http")]
        public bool Http { get; set; }

        [DataMember(Name = "rsync")]
        public bool Rsync { get; set; }

        [DataMember(Name = "scp")]
        public bool Scp { get; set; }

        [DataMember(Name = "webdav")]
        public bool Webdav { get; set; }
    }
}
