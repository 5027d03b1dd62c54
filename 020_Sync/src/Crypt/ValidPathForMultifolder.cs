/*
 * Path strategy for multifolder paths; it accepts every path without checks.
 */
using Sync.Synchronization.Crypt;

namespace Sync.Crypt
{
    public class ValidPathForMultifolder : IValidPathStrategy
    {
        public bool PathIsValid()
        {
            return true;
        }
    }
}
