/*
 * Outcome of adding a multifolder, as a single AddResult string.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.Multifolder
{
    public class MultifolderAddResponseData : IHubMessageData
    {
        public string AddResult { get; set; }
    }
}
