namespace Hub.Common.MessageData
{
    /// <summary>
    /// Why a restore could not start; all false when it started.
    /// </summary>
    public class RestoreBackupResponse : IHubMessageData
    {
        public bool EmptyRequest { get; set; }
        public bool NotEnoughSpaceError { get; set; }
        public bool UnknownError { get; set; }
    }
}
