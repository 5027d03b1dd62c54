/*
 * Progress of deleting crypt entries as a single Completion number.
 */
namespace Hub.Common.MessageData
{
    public class DeleteCryptEntriesProgressResponse : IHubMessageData
    {
        public int Completion { get; set; }
    }
}
