/*
 * Acts on a single read-only local member with no return value.
 */
using Common.DB.Models;

namespace Sync.Services;

public interface IInsertCheckedSubscriptionCommand
{
    void Handle(IReadonlyLocalMember member);
}
