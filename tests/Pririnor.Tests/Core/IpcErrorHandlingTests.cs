/*
 * Checks the IPC error paths. One test hosts a probe service with CoreWCF over HTTP and posts a
 * SOAP call that divides by zero. It expects a 500 fault carrying the exception message, plus one
 * log entry written through the logger in the process-wide container. The other test drives
 * WcfPipeConnectionErrorHandler.Wrap to see which exceptions start pipe recovery.
 */
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Text;
using Autofac;
using Common.IoC;
using Common.Logging;
using Core.IPC;
using CoreWCF.Configuration;
using CoreWCF.Dispatcher;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.Core;

[ServiceContract]
[ContractBehavior]
public interface IProbeContract
{
    [OperationContract]
    int Divide(int a, int b);
}

public class ProbeService : IProbeContract
{
    /// <summary>
    /// Throws DivideByZeroException when b is 0, which is the failure the fault test provokes.
    /// </summary>
    public int Divide(int a, int b) => a / b;
}

[Collection("IoCContainer")]
public class IpcErrorHandlingTests
{
    [Fact]
    public async Task A_failing_ipc_call_is_logged_and_answered_with_a_fault_carrying_its_reason()
    {
        var logged = new List<string>();
        var builder = new ContainerBuilder();
        // The logger fake records each Error call as the message, a colon and the exception
        // message.
        builder.RegisterInstance(Fake.Of<ILogger>(new Dictionary<string, object> { ["Error"] = (Action<string, Exception>)((m, e) => logged.Add(m + ": " + e.Message)) }));
        builder.RegisterType<GlobalResponseErrorHandler>().As<IErrorHandler>();
        IoCContainer.Container = builder.Build();

        // Binding a listener to port 0 gets a free port from the system, which is then released
        // for the web host to take.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var host = WebApplication.CreateBuilder();
        host.WebHost.UseUrls($"http://localhost:{port}");
        host.Services.AddServiceModelServices();
        await using var app = host.Build();
        app.UseServiceModel(services => services.AddService<ProbeService>()
            .AddServiceEndpoint<ProbeService, IProbeContract>(new CoreWCF.BasicHttpBinding(), new Uri($"http://localhost:{port}/probe")));
        await app.StartAsync();

        using var client = new HttpClient();
        // A raw SOAP 1.1 request. tempuri.org is the namespace used for a contract declared
        // without one, and the SOAPAction names the contract and the operation.
        var envelope = """<s:Envelope xmlns:s="http://schemas.xmlsoap.org/soap/envelope/"><s:Body><Divide xmlns="http://tempuri.org/"><a>1</a><b>0</b></Divide></s:Body></s:Envelope>""";
        var request = new HttpRequestMessage(HttpMethod.Post, $"http://localhost:{port}/probe") { Content = new StringContent(envelope, Encoding.UTF8, "text/xml") };
        request.Headers.Add("SOAPAction", "\"http://tempuri.org/IProbeContract/Divide\"");
        var response = await client.SendAsync(request);

        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("Attempted to divide by zero.</faultstring>", await response.Content.ReadAsStringAsync());
        // The dispatcher hands the error to HandleError after the fault has gone out.
        Assert.True(SpinWait.SpinUntil(() => logged.Count > 0, 5000));
        // Exactly one entry, prefixed with IPC call failed.
        Assert.Equal(["IPC call failed: Attempted to divide by zero."], logged);
        await app.StopAsync();
    }

    [Fact]
    public void A_broken_pipe_starts_the_recovery_and_a_fault_does_not()
    {
        var recoveries = 0;
        var handler = new WcfPipeConnectionErrorHandler(
            Fake.Of<IWcfPipeRecoveryHandler>(new Dictionary<string, object> { ["Recover"] = (Action)(() => recoveries++) }), Fake.Of<ILogger>());

        // Wrap returns the callee's value. A FaultException becomes IpcCommunicationException
        // without recovery, and an unreachable endpoint or a timeout becomes it with one recovery
        // each. Other exceptions pass through unchanged.
        Assert.Equal(3, handler.Wrap(() => 3));
        Assert.Throws<IpcCommunicationException>(() => handler.Wrap(() => throw new FaultException("refused")));
        Assert.Equal(0, recoveries);
        Assert.Throws<IpcCommunicationException>(() => handler.Wrap(() => throw new EndpointNotFoundException("gone")));
        Assert.Throws<IpcCommunicationException>(() => handler.Wrap(() => throw new TimeoutException()));
        Assert.Equal(2, recoveries);
        Assert.Throws<InvalidOperationException>(() => handler.Wrap(() => throw new InvalidOperationException()));
    }
}
