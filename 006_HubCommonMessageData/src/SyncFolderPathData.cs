/*
 * Carries the sync folder path as one string field.
 */
namespace Hub.Common.MessageData
{
    public class SyncFolderPathData : IHubMessageData
    {
        public string SyncFolderPath { get; set; }
    }
}
