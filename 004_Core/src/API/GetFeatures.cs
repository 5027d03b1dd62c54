using System.Runtime.Serialization;

namespace Core.API;

/// <summary>
/// What the signed-in account may use, and the account's settings made on the web.
/// </summary>
public class GetFeatures : BaseMethod<GetFeaturesResponse>
{
    public override string ApiUrl => $"{FenbeNixApiParams.ApiUri}/user/features";
    public override HttpMethod HttpMethod => HttpMethod.Get;
}

[DataContract]
public class GetFeaturesResponse
{
    [DataMember(Name = "skin")] public string Skin { get; set; }
    [DataMember(Name = "language")] public string Language { get; set; }
    /// <summary>
    /// Lifetimes a new share and a new download link get, in seconds; null: no limit.
    /// </summary>
    [DataMember(Name = "share_ttl")] public long? ShareTTLInSeconds { get; set; }
    [DataMember(Name = "sharelink_ttl")] public long? SharelinkTTLInSeconds { get; set; }
    [DataMember(Name = "backup_restore")] public bool BackupAndRestoreEnabled { get; set; }
    [DataMember(Name = "crypt")] public bool CryptEnabled { get; set; }
    /// <summary>
    /// The protocols the account can reach its files with, e.g. "webdav".
    /// </summary>
    [DataMember(Name = "protocols")] public List<string> Protocols { get; set; }
    [DataMember(Name = "nag")] public string NagAccountDetails { get; set; }
}

/// <summary>
/// What the server keeps for this client program, such as its private folder.
/// </summary>
public class GetAppInfo : BaseMethod<GetAppInfoResponse>
{
    public override string ApiUrl => $"{FenbeNixApiParams.ApiUri}/app";
    public override HttpMethod HttpMethod => HttpMethod.Get;
}

[DataContract]
public class GetAppInfoResponse
{
    /// <summary>
    /// Server path of the folder this program may keep its own data in (backups).
    /// </summary>
    [DataMember(Name = "private_folder")] public string PrivateFolder { get; set; }
}
