/*
 * Declares building a CryptPatch for an ApiMember from a plain offset, a chunk index and a
 * remoteChash string.
 */
using Common.DB.Models;

namespace Sync.Crypt;

public interface ICryptPatchCreator
{
    CryptPatch CreateCryptPatch(ApiMember apiMember, long plainOffset, int chunkIndex, string remoteChash);
}
