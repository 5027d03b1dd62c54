/*
 * Provides the in-process HTTP server used by the API and token tests. Creating it picks a free
 * port and starts a background loop that records each request and answers it from Reply. It also
 * replaces the process-wide container with one whose API configuration points at this server and
 * whose user agent prefix is TEST.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Autofac;
using Common.IoC;
using Common.Services;
using Core.Services;
using Pririnor.Tests.Common;
using Xunit;

namespace Pririnor.Tests.Core;

/// <summary>
/// Tests that set the process-wide IoCContainer run one after another.
/// </summary>
[CollectionDefinition("IoCContainer", DisableParallelization = true)]
public class IoCContainerCollection;

/// <summary>
/// An HTTP server on this machine that records each request and answers it from a handler; the
/// API address the method classes read from the container points at it.
/// </summary>
public sealed class LocalApi : IDisposable
{
    /// <summary>
    /// One recorded request; Authorization and Range are null when the header is absent.
    /// </summary>
    public record Request(string Method, string PathAndQuery, string ContentType, string Authorization, string Range, byte[] Body)
    {
        public string Text => Encoding.UTF8.GetString(Body);
    }

    private readonly HttpListener _listener = new();
    public List<Request> Requests { get; } = [];
    /// <summary>
    /// Called on the serving thread for each request; the default answers 200 with an empty JSON
    /// object.
    /// </summary>
    public Func<Request, (int Status, string Body)> Reply { get; set; } = _ => (200, "{}");
    public string Uri { get; }

    public LocalApi()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Uri = $"http://localhost:{port}/api";
        // Listens at the port root while the API address adds /api, so requests are recorded with
        // that prefix removed.
        _listener.Prefixes.Add($"http://localhost:{port}/");
        _listener.Start();
        // The serving loop runs in the background, and the constructor returns before any request
        // arrives.
        Task.Run(Serve);

        var builder = new ContainerBuilder();
        builder.RegisterInstance(Fake.Of<IApiConfiguration>(new Dictionary<string, object> { ["ApiUri"] = Uri, ["UserAgentPrefix"] = "TEST" }));
        builder.RegisterType<UserAgentProvider>().As<IUserAgentProvider>();
        // Setting the container here discards whatever an earlier test registered, which is why
        // users of this class run in one non-parallel collection.
        IoCContainer.Container = builder.Build();
    }

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once Dispose closes the listener, which ends the loop.
            try { context = await _listener.GetContextAsync(); }
            catch (Exception) { return; }
            using var body = new MemoryStream();
            await context.Request.InputStream.CopyToAsync(body);
            var request = new Request(context.Request.HttpMethod, context.Request.RawUrl!.Replace("/api", ""),
                context.Request.ContentType, context.Request.Headers["Authorization"], context.Request.Headers["Range"], body.ToArray());
            // The list is shared with the test thread, so adds happen under a lock.
            lock (Requests) Requests.Add(request);
            var (status, text) = Reply(request);
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentLength64 = bytes.Length;
            await context.Response.OutputStream.WriteAsync(bytes);
            context.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}
