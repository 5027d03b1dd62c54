/*
 * Declares ContentKey lookups for a read-only local member's parent and for the member itself.
 */
using Common.DB.Models;
using Crypt;

namespace Sync.Crypt;

public interface IBaseContentKeyDecryptorService
{
    ContentKey DecryptParentKeyRecursively(IReadonlyLocalMember localMember);
    ContentKey DecryptMemberKeyRecursively(IReadonlyLocalMember localMember);
}
