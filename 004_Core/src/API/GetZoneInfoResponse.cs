using System.Runtime.Serialization;

namespace Core.API
{
    /// <summary>
    /// Data contract for a storage zone's quota and usage, with all sizes in bytes.
    /// </summary>
    [DataContract]
    [System.Diagnostics.DebuggerDisplay("Quota = {Quota}, AvailableSpace = {AvailableSpace}, UsedSpace = {UsedSpace}, UsedBySnapshotsSpace = {UsedBySnapshotsSpace}")]
    public class GetZoneInfoResponse
    {
        /// <summary>
        /// Available space in bytes (Quota + BySnapshotsSpace - UsedSpace).
        /// </summary>
        [DataMember(Name = "available")]
        public long AvailableSpace { get; set; }

        /// <summary>
        /// Total storage quota in bytes.
        /// </summary>
        [DataMember(Name = "quota")]
        public long? Quota { get; set; }

        /// <summary>
        /// Name of the snapshot schedule (if any). Possible values: "Timeless", ”Hourly”, ”Daily”, ”Weekly”
        /// </summary>
        [DataMember(Name = "sched")]
        public string SnapshotSchedule { get; set; }

        /// <summary>
        /// Used storage space in bytes.
        /// </summary>
        [DataMember(Name = "used")]
        public long UsedSpace { get; set; }

        /// <summary>
        /// Used storage space by all snapshots in bytes.
        /// </summary>
        [DataMember(Name = "usedbysnapshots")]
        public long UsedBySnapshotsSpace { get; set; }

        /// <summary>
        /// Alias of the related folder’s parent node (or null if not applicable).
        /// </summary>
        [DataMember(Name = "parent")]
        public string Parent { get; set; }

        /// <summary>
        /// Root folder alias.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
