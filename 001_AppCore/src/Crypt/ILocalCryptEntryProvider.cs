/*
 * Yields the local crypt entries as read-only members.
 */
using Common.DB.Models;
using System.Collections.Generic;

namespace App.Core.Crypt
{
    public interface ILocalCryptEntryProvider
    {
        IEnumerable<IReadonlyLocalMember> GetLocalCryptEntries();
    }
}
