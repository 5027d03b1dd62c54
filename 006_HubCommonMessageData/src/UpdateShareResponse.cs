/*
 * Reports whether a share update failed and carries the error text.
 */
namespace Hub.Common.MessageData
{
    public class UpdateShareResponse : IHubMessageData
    {
        public bool HasError { get; set; }

        public string ShareError { get; set; }
    }
}
