/*
 * Hub message carrying a list of drive letters as strings.
 */
namespace Hub.Common.MessageData
{
    public class AvailableDriveLettersData : IHubMessageData
    {
        public string[] AvailableDriveLetters { get; set; }
    }
}
