/*
 * Read-only view of a stored member: ids, name, parent flag, hash strings, size, folder or file
 * kind, timestamps and access flags. It also declares equality, cloning and ordering against
 * BaseMember. No setters are declared, so holders of this interface cannot change the member
 * through it.
 */
using System;
using Common.Enumerations;
using Common.Infrastructure;

namespace Common.DB.Models.BaseModels
{
    [NoIocRegistrationRequired]
    public interface IReadonlyBaseMember
    {
        long Id { get; }
        String Pid { get; }
        String Name { get; }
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
        bool Equals(Object other);
        Object Clone();
        int CompareTo(BaseMember other);
        String ToString();
        bool Equals(BaseMember other);
    }
}
