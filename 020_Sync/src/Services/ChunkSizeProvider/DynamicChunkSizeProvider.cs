using Common.Adapter.WebRequest;
using Core.Services;
using Newtonsoft.Json;
using System.Net;

namespace Sync.Services.ChunkSizeProvider;

/// <summary>
/// Gives a chunk size in bytes, read once from a JSON web resource that states a size in megabytes
/// and cached in _chunkSize afterwards. If the request fails with a WebException, a fixed 5 MB is
/// used instead. Any other exception, for example from JSON parsing, reaches the caller.
/// </summary>
public class DynamicChunkSizeProvider(IWebRequest webRequest) : IChunkSizeProvider
{
    private long _chunkSize;
    private readonly IWebRequest _webRequest = webRequest;

    public long GetChunkSize()
    {
        // Zero means not fetched yet. A service answer of 0 MB leaves it at 0, so the fetch is
        // tried again on the next call.
        if (_chunkSize == 0)
        {
            try
            {
                _chunkSize = MBToByte(RetrieveChunkSizeInfoFromWebservice().Size);
            }
            catch (WebException)
            {
                // The fallback is 5 × 1024 × 1024 = 5,242,880 bytes. It is cached like a fetched
                // value, so no later call retries the service.
                _chunkSize = 5 * 1024 * 1024;
            }
        }

        return _chunkSize;
    }

    private ChunkSizeInfo RetrieveChunkSizeInfoFromWebservice()
    {
        var request = _webRequest.CreateJson(@"https://static.vendor.example/windows/chunksize.json");
        var s = request.GetJson();
        var chunkSizeInfor = JsonConvert.DeserializeObject<ChunkSizeInfo>(s);
        return chunkSizeInfor;
    }

    /// <summary>
    /// Converts binary megabytes to bytes, e.g. Size 8 gives 8 × 1024 × 1024 = 8,388,608.
    /// </summary>
    private long MBToByte(long mbSize) => mbSize * 1024 * 1024;
}
