/*
 * Progress of decrypting data as a single Completion number.
 */
namespace Hub.Common.MessageData
{
    public class DecryptDataProgressReport : IHubMessageData
    {
        public int Completion { get; set; }
    }
}
