/*
 * Checks that the content hash built from level-1 chunks during upload matches the hash read back
 * from the same bytes on disk. It also checks that changing only the last byte changes that hash.
 */
using Common.Adapter;
using Common.Adapter.PathTooLongValidator;
using Common.Logging;
using Common.Services.AppService;
using Core.Services;
using Crypt;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.Core;

public class HashSyncServiceTests
{
    [Fact]
    public void A_file_hash_built_chunk_by_chunk_during_upload_equals_the_one_read_from_disk()
    {
        var hashes = new HashSyncService(Fake.Of<ILogger>(), Fake.Of<IAppService>(), Fake.Of<IContentEncryptor>(),
            new MemoryStreamFactory(), new FileInfoFactory(new PathTooLongValidator()));
        // One full level-1 block plus 5000 bytes, so the loop below hashes two chunks, the second
        // one short, and the block level for this size is 2.
        var content = new byte[hashes.Level1BlockSizeInBytes + 5000];
        new Random(7).NextBytes(content);
        Array.Clear(content, 8192, 4096); // an all-zero block counts as empty
        var path = Path.GetTempFileName();
        File.WriteAllBytes(path, content);

        var accumulated = hashes.GetEmptyHash();
        for (var index = 0; index * hashes.Level1BlockSizeInBytes < content.Length; index++)
        {
            var chunk = content.Skip(index * hashes.Level1BlockSizeInBytes).Take(hashes.Level1BlockSizeInBytes).ToArray();
            // Each chunk's level-1 hash is folded into the running hash at its index, starting
            // from the empty hash.
            accumulated = hashes.AddIndexedHash(accumulated, hashes.GetLevel1ChashForChunk(chunk, 0), index);
        }

        Assert.Equal(2, hashes.GetMaxBlockLevelForFileSize(content.Length));
        Assert.Equal(hashes.GetFileChashString(path), hashes.HashToString(accumulated));
        content[^1] ^= 1;
        File.WriteAllBytes(path, content);
        Assert.NotEqual(hashes.GetFileChashString(path), hashes.HashToString(accumulated));
        File.Delete(path);
    }
}
