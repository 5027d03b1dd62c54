/*
 * The sync folder path and an app name, both as text.
 */
namespace Hub.Common.MessageData
{
    public class InitialSyncData : IHubMessageData
    {
        public string SyncFolderPath { get; set; }
        public string AppName { get; set; }
    }
}
