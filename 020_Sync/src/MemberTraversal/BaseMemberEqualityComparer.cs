/*
 * Compares members with their own Equals and GetHashCode while handling nulls, so sets and
 * dictionaries can hold members or a null entry.
 */
using System.Collections.Generic;
using Common.DB.Models.BaseModels;

namespace Sync.MemberTraversal
{
    public class BaseMemberEqualityComparer<TMember> : IEqualityComparer<TMember>
        where TMember : BaseMember
    {
        public bool Equals(TMember x, TMember y)
        {
            if (x == null && y == null)
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.Equals(y);
        }

        public int GetHashCode(TMember obj)
        {
            if (obj != null)
            {
                return obj.GetHashCode();
            }
            // Null hashes to 0, which agrees with Equals treating two nulls as equal.
            return 0;
        }
    }
}
