/*
 * Holds InMemoryUser objects and marks one as the current user. Check for one with HasCurrentUser,
 * or use TryGetCurrentUser, which pairs the check with the result.
 */
using System;

namespace Common.UserManagement
{
    public interface IUserCache
    {
        [Obsolete("Use TryGetCurrentUser to remove null case instead")]
        InMemoryUser GetCurrentUser();
        void ClearAllUsers();
        void Add(InMemoryUser inMemoryUser);
        void SetCurrentUser(InMemoryUser inMemoryUser);
        bool HasCurrentUser();

        bool TryGetCurrentUser(out InMemoryUser user);
    }
}
