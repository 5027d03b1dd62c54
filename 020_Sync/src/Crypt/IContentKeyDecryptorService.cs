/*
 * Extends the base key lookups with overloads that take an ApiMember instead of a local member.
 */
using Common.DB.Models;
using Crypt;

namespace Sync.Crypt;

public interface IContentKeyDecryptorService : IBaseContentKeyDecryptorService
{
    ContentKey DecryptParentKeyRecursively(ApiMember apiMember);
    ContentKey DecryptMemberKeyRecursively(ApiMember apiMember);
}
