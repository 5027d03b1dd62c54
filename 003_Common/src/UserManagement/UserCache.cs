/*
 * Keeps the loaded users in a list guarded by one lock, which every member takes, and treats the
 * first entry as the current user. SetCurrentUser clears the list before adding, so afterwards it
 * holds exactly one user. Add appends instead, leaving an earlier first entry as the current user.
 */
using System.Collections.Generic;
using System.Linq;

namespace Common.UserManagement
{
    public class UserCache: IUserCache
    {
        private readonly object _lockObject = new object();

        private readonly List<InMemoryUser> _users = new List<InMemoryUser>();

        public InMemoryUser GetCurrentUser()
        {
            lock (_lockObject)
            {
                return _users.FirstOrDefault();
            }
        }

        public InMemoryUser GetCurrentUserByAccountId(string accountId)
        {
            lock (_lockObject)
            {
                // Returns null when no user has that account, and the first match if several do.
                return _users.FirstOrDefault(a => a.Account == accountId);
            }
        }

        public void ClearAllUsers()
        {
            lock (_lockObject)
            {
                _users.Clear();
            }
        }

        public void Add(InMemoryUser inMemoryUser)
        {
            lock (_lockObject)
            {
                _users.Add(inMemoryUser);
            }
        }
        
        public void SetCurrentUser(InMemoryUser inMemoryUser)
        {
            lock (_lockObject)
            {
                _users.Clear();
                _users.Add(inMemoryUser);
            }
        }

        public bool HasCurrentUser()
        {
            lock (_lockObject)
            {
                return _users.Any();
            }
        }

        public bool TryGetCurrentUser(out InMemoryUser user)
        {
            lock (_lockObject)
            {
                if (_users.Any())
                {
                    user = _users.First();
                    return true;
                }
            }

            // This line is reached only when the list was empty, and the out value must be set on
            // every path.
            user = null;
            return false;
        }
    }
}
