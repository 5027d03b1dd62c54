using System;
using SQLite;

namespace Common.DB.Models.BaseModels
{
    /// <summary>
    /// Fields shared by the local, cloud and API members. A member is identified by its type and
    /// row Id; one not stored yet (Id 0) by its server Pid, or without one only by itself. Members
    /// sort by name, then Id. Whether it has a parent depends on how the derived member links to it.
    /// </summary>
    public abstract class BaseMember : BasePidModel, IReadonlyBaseMember, ICloneable, IComparable<BaseMember>, IEquatable<BaseMember>
    {
        // The column order (these, then Pid and Id from the bases) is the one the sync.db
        // migrations copy rows in.
        public string Mhash { get; set; }
        public string Nhash { get; set; }
        public string Chash { get; set; }
        public string Name { get; set; }
        public long Size { get; set; }
        public bool IsFolder { get; set; }
        public DateTime ModificationTime { get; set; }
        public DateTime CreationTime { get; set; }
        public bool Readable { get; set; }
        public bool Writable { get; set; }
        public bool HasDirs { get; set; }

        [Ignore]
        public abstract bool HasParent { get; }

        [Ignore]
        public bool IsFile => !IsFolder;

        public object Clone()
        {
            return MemberwiseClone();
        }

        public int CompareTo(BaseMember other)
        {
            if (other == null)
            {
                return 1;
            }

            var byName = string.CompareOrdinal(Name, other.Name);
            return byName != 0 ? byName : Id.CompareTo(other.Id);
        }

        public bool Equals(BaseMember other)
        {
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (other == null || other.GetType() != GetType())
            {
                return false;
            }

            return Id != 0 || other.Id != 0 ? Id == other.Id : Pid != null && Pid == other.Pid;
        }

        public override bool Equals(object other)
        {
            return Equals(other as BaseMember);
        }

        public override int GetHashCode()
        {
            return Id != 0 ? HashCode.Combine(GetType(), Id)
                : Pid != null ? HashCode.Combine(GetType(), Pid)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            return $"{GetType().Name} Id={Id} Pid={Pid} Name={Name}";
        }
    }
}
