/*
 * Path strategy for when no current user is known; it rejects every path.
 */
using Sync.Synchronization.Crypt;

namespace Sync.Crypt
{
    public class NoUserValidation : IValidPathStrategy
    {
        public bool PathIsValid()
        {
            return false;
        }
    }
}
