/*
 * Requests on-demand tree nodes for the item identified by the Pid string.
 */
namespace Hub.Common.MessageData
{
    public class OnDemandNodesRequest : IHubMessageData
    {
        public string Pid { get; set; }
    }
}
