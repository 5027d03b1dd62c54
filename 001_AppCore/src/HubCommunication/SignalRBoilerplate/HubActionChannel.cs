/*
 * Wraps one incoming hub message together with the hub that replies go through. Actions use it to
 * read their request and send answers without calling the hub directly.
 */
using System.Threading.Tasks;
using App.Core.HubCommunication.Interfaces;
using Hub.Common;
using Hub.Common.MessageData;

namespace App.Core.HubCommunication.SignalRBoilerplate
{
	public class HubActionChannel
	{
		private readonly object _messageData;
		private readonly IHub _hub;

		public HubActionChannel(IHub hub)
		{
			_hub = hub;
		}

		public HubActionChannel(object messageData, IHub hub)
		{
			_messageData = messageData;
			_hub = hub;
		}

		public T GetMessageData<T>() where T : IHubMessageData
		{
			// A plain cast: asking for a type the data does not have throws InvalidCastException.
			// With the hub-only constructor, the stored data is null.
			return (T) _messageData;
		}

		public async Task Send<T>(HubMessageNames.App2Ui messageName, T messageData) where T : IHubMessageData
		{
			await _hub.SendMessageAsync(messageName, messageData);
		}

		public async Task Send(HubMessageNames.App2Ui messageName)
		{
			await _hub.SendMessageAsync(messageName);
		}
	}
}
