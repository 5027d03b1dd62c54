/*
 * A read-only view of a member: ids, hashes, size, times, permission flags and comparison helpers.
 * Inside this namespace the name resolves to this interface rather than to the one imported from
 * Common.DB.Models.BaseModels.
 */
using Common.DB.Models.BaseModels;
using Common.Enumerations;
using Common.Extensions;
using Common.Infrastructure;
using Crypt;

namespace App.Core.Migrations.PrefixLuidWithDriveLetterMigrationStep
{
    [NoIocRegistrationRequired]
    public interface IReadonlyBaseMember
    {
        long Id { get; }
        string Pid { get; }
        string Name { get; }
        bool HasParent { get; }
        string Mhash { get; }
        string Nhash { get; }
        string Chash { get; }
        long Size { get; }
        bool IsFolder { get; }
        DateTime CreationTime { get; }
        DateTime ModificationTime { get; }
        bool Readable { get; }
        bool Writable { get; }
        bool HasDirs { get; }
        bool IsFile { get; }
        /// <summary>
        /// Equals(object) and ToString match members every object already has, so implementing
        /// classes satisfy them without extra code.
        /// </summary>
        bool Equals(object other);
        /// <summary>
        /// Clone returns object, so callers must cast the copy.
        /// </summary>
        object Clone();
        int CompareTo(BaseMember other);
        string ToString();
        bool Equals(BaseMember other);
    }
}
