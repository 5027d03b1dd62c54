using Hub.Common.MessageData;

namespace Hub.Common.MessageData.Multifolder
{
    /// <summary>
    /// Opens the add-multifolder wizard for a local folder and its remote path.
    /// </summary>
    public class MultifolderAddData : IHubMessageData
    {
        public string LocalPath { get; set; }
        public string RemotePath { get; set; }
        public bool IsMerge { get; set; }
        public bool IsOnboarding { get; set; }
    }
}
