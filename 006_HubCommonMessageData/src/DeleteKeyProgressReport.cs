/*
 * Progress of deleting the key as a single Completion number.
 */
namespace Hub.Common.MessageData
{
    public class DeleteKeyProgressReport : IHubMessageData
    {
        public int Completion { get; set; }
    }
}
