/*
 * The path of a multifolder to add from the settings.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.Multifolder
{
    public class AddMultifolderFromSettingsData : IHubMessageData
    {
        public string Path { get; set; }
    }
}
