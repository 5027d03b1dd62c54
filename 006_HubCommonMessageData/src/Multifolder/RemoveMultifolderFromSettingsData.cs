using Hub.Common.MessageData;

namespace Hub.Common.MessageData.Multifolder
{
    /// <summary>
    /// Removes a multifolder; the same object goes back with IsSuccessful set.
    /// </summary>
    public class RemoveMultifolderFromSettingsData : IHubMessageData
    {
        public string Path { get; set; }
        public bool IsSuccessful { get; set; }
    }
}
