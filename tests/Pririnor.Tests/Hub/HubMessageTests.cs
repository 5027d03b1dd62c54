using System.Reflection;
using Hub;
using Hub.Common;
using Hub.Common.MessageData;
using Hub.Exceptions;
using Hub.Interfaces;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.Hub;

/// <summary>
/// The app sends every message by its App2Ui name; the hub finds the UI broker method of that name
/// on SignalR's typed client for all connected UIs.
/// </summary>
public class HubMessageTests
{
    [Fact]
    public async Task Every_App2Ui_message_finds_its_ui_broker_method()
    {
        var services = new ServiceCollection().AddLogging();
        services.AddSignalR();
        using var provider = services.BuildServiceProvider();
        var helper = new UiBrokerReflectionHelper(provider.GetRequiredService<IHubContext<UiMessageBroker, IUiMessageBroker>>());
        var hub = new global::Hub.Hub(null, Fake.Of<INetCoreServiceLocator>(new Dictionary<string, object> { ["LocateService"] = helper }));

        await hub.SendMessageAsync(HubMessageNames.App2Ui.ClientInfo, new ClientInfo());
        await hub.SendMessageAsync(HubMessageNames.App2Ui.CloseUi);
        foreach (var name in Enum.GetValues<HubMessageNames.App2Ui>())
        {
            try
            {
                await hub.SendMessageAsync<IHubMessageData>(name, null);
            }
            catch (TargetParameterCountException)
            {
                await hub.SendMessageAsync(name); // a message without data
            }
        }

        await Assert.ThrowsAsync<ResultMethodNotFound>(() => helper.MethodInfoForUiBroker("NoSuchMessage").Invoke());
    }
}
