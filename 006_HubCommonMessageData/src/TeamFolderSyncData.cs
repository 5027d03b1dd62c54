namespace Hub.Common.MessageData
{
    /// <summary>
    /// Whether team folder sync is on, and whether switching it failed or is still running.
    /// </summary>
    public class TeamFolderSyncData : IHubMessageData
    {
        public bool IsActive { get; set; }
        public bool HasError { get; set; }
        public bool AlreadyExecuting { get; set; }
        public string Error { get; set; }
    }
}
