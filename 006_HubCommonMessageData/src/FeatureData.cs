namespace Hub.Common.MessageData
{
    /// <summary>
    /// Which features the user's plan has, and whether a crypt key exists.
    /// </summary>
    public class FeatureData : IHubMessageData
    {
        public bool HasBackup { get; set; }
        public bool HasCrypt { get; set; }
        public bool HasDrive { get; set; }
        public bool HasKey { get; set; }
    }
}
