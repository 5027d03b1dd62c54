/*
 * Mirrors the base key lookups for a local member's parent and for the member itself, but each
 * call also takes an IFastChangesetCache.
 */
using Common.DB.Models;
using Crypt;
using Sync.SyncEngine;

namespace Sync.Crypt;

public interface IFastContentKeyDecryptor
{
    ContentKey DecryptParentKeyRecursively(IReadonlyLocalMember localMember, IFastChangesetCache fastChangesetCache);
    ContentKey DecryptMemberKeyRecursively(IReadonlyLocalMember localMember, IFastChangesetCache fastChangesetCache);
}
