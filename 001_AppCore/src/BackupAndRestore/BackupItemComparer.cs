using System;
using System.Collections.Generic;

namespace App.Core.BackupAndRestore
{
    /// <summary>
    /// Two backup items are the same item when they have the same local path (ordinal).
    /// </summary>
    public class BackupItemComparer : IEqualityComparer<BackupItem>
    {
        public bool Equals(BackupItem x, BackupItem y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (x is null || y is null) return false;
            return string.Equals(x.LocalPath, y.LocalPath, StringComparison.Ordinal);
        }

        public int GetHashCode(BackupItem obj)
        {
            return obj.LocalPath?.GetHashCode() ?? 0;
        }
    }
}
