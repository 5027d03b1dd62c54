/*
 * Flag values are powers of two, so Rename | Move combines to 24.
 */
using System;

namespace Sync.Synchronization.SyncEngine
{
    [Flags]
    public enum ModificationType
    {
        None = 0,
        Create = 1,
        Remove = 2,
        Modify = 4,
        Rename = 8,
        Move = 16,
        UnsubscribeMissingBasefolder = 32
    }
}
