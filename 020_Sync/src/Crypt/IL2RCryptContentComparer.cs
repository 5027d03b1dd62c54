/*
 * Declares an async comparison of a local file stream with an ApiMember under a ContentKey,
 * yielding CryptPatch entries for changed chunks.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Adapter;
using Common.DB.Models;
using Crypt;

namespace Sync.Crypt;

public interface IL2RCryptContentComparer
{
    Task<IEnumerable<CryptPatch>> GetPatchesOfChangedChunks(ApiMember apiMember, IStream localFile, ContentKey key);
}
