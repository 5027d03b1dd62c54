using System.Runtime.Serialization;
using System.Web;

namespace Core.API;

/// <summary>
/// The content hashes of a file at a hash level: one per block of that level, for the blocks that
/// start at offsets from..to (both inclusive) or, without a range, for all of them.
/// </summary>
public class GetHash(string pid, int level, long? from = null, long? to = null) : BaseMethod<GetHashResponse>
{
    public override string ApiUrl => FenbeNixApiParams.ApiUri + $"/hash?pid={HttpUtility.UrlEncode(pid)}&level={level}"
        + (from.HasValue && to.HasValue ? $"&from={from}&to={to}" : "");

    public override HttpMethod HttpMethod => HttpMethod.Get;
}

/// <summary>
/// One list of block hashes per requested level.
/// </summary>
[DataContract]
public class GetHashResponse
{
    [DataMember(Name = "hashes")] public HashInfo[][] Hashes { get; set; }
}

[DataContract]
public class HashInfo
{
    [DataMember(Name = "offset")] public long Offset { get; set; }
    [DataMember(Name = "hash")] public string Hash { get; set; }
}
