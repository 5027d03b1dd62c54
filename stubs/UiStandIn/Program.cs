// Stands in for the maker's UI program, which is not part of this project. The app starts it as
// "UI/<UiProcessName>.exe --port:<hub port> --key:<app public key> --prefix:<prefix>"
// (ReleaseUxProcessStartInfoFactory, UxStart, SecurityCommandParameters). Like the UI it writes
// "<prefix><its public key>" to standard output (read by UiStandardOutput), connects to
// http://localhost:<port>/hubs/ui with the encrypted protocol, answers RequestCommunicationWindowResponse
// with CommunicationWindowResponse and ConnectCommunicationWindow and then sends UxHeartbeatRequest
// every 10 s. Settings: PRIRINOR_UI_CALLS names a file or FIFO of hub calls, one a line:
// "<IUiToAppMethods method> [<JSON argument>]"; PRIRINOR_UI_OUT names a file for what it prints
// (default standard error, as the app stops reading standard output once it has the key).
using System.Text.Json;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.AspNetCore.SignalR.Protocol;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using UiStandIn;

var options = args.Select(a => a.Split(':', 2)).Where(p => p.Length == 2 && p[0].StartsWith("--"))
    .ToDictionary(p => p[0][2..], p => p[1]);
var outPath = Environment.GetEnvironmentVariable("PRIRINOR_UI_OUT");
TextWriter output = string.IsNullOrEmpty(outPath) ? Console.Error : new StreamWriter(outPath, true) { AutoFlush = true };
void Print(string line)
{
    lock (output) output.WriteLine($"[ui] {line}");
}

// A UI started anew (by the app, again) acts only on the calls written after it started: a plain
// file is read from its end as it is now (a FIFO's size is 0, and it holds only what is written).
var callsPath = Environment.GetEnvironmentVariable("PRIRINOR_UI_CALLS");
var callsStart = File.Exists(callsPath) ? new FileInfo(callsPath).Length : 0;

var crypto = new SessionCrypto(options["key"]);
Console.WriteLine(options["prefix"] + crypto.PublicKeyHex);

var builder = new HubConnectionBuilder().WithUrl($"http://localhost:{options["port"]}/hubs/ui");
builder.Services.RemoveAll<IHubProtocol>();
builder.Services.AddSingleton<IHubProtocol>(new SecureHubProtocol(crypto, PrintReceived));
var connection = builder.Build();
var closed = new TaskCompletionSource<int>();
Timer? heartbeat = null;
connection.Closed += error =>
{
    Print($"connection closed {error?.Message}");
    closed.TrySetResult(error == null ? 0 : 1);
    return Task.CompletedTask;
};
connection.On("RequestCommunicationWindowResponse", () => { _ = Task.Run(AnswerCommunicationWindow); });

Print($"connecting to port {options["port"]}");
try
{
    await connection.StartAsync();
}
catch (Exception e)
{
    Print($"could not connect: {e.Message}");
    return 1;
}
return await closed.Task;

async Task AnswerCommunicationWindow()
{
    await Call("CommunicationWindowResponse", null);
    await Call("ConnectCommunicationWindow", null);
    heartbeat = new Timer(_ => _ = connection.SendAsync("UxHeartbeatRequest"), null, 10000, 10000);
    if (!string.IsNullOrEmpty(callsPath))
        await Task.Run(() => ReadCalls(callsPath));
}

// A FIFO's open waits for a writer; at the end of the input it waits for more lines, so a file can
// be appended to and a FIFO written to again.
async Task ReadCalls(string path)
{
    using var reader = new StreamReader(new FileStream(path, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite));
    if (callsStart > 0)
        reader.BaseStream.Position = callsStart;
    while (true)
    {
        var line = (await reader.ReadLineAsync())?.Trim();
        if (line == null)
        {
            await Task.Delay(200);
            continue;
        }
        if (line.Length == 0 || line.StartsWith('#'))
            continue;
        var parts = line.Split((char[]?)null, 2, StringSplitOptions.RemoveEmptyEntries);
        try
        {
            await Call(parts[0], parts.Length > 1 ? JsonDocument.Parse(parts[1]).RootElement.Clone() : null);
        }
        catch (JsonException e)
        {
            Print($"-> {parts[0]} not sent, its argument is no JSON: {e.Message}");
        }
    }
}

async Task Call(string method, JsonElement? argument)
{
    Print($"-> {method} {argument?.GetRawText()}");
    try
    {
        await connection.InvokeCoreAsync(method, typeof(object), argument == null ? [] : [argument.Value]);
        Print($"-> {method} done");
    }
    catch (Exception e)
    {
        Print($"-> {method} failed: {e.Message}");
    }
}

// Every message but pings, decrypted: an invocation by its target, others by their type.
void PrintReceived(string json)
{
    using var message = JsonDocument.Parse(json.TrimEnd('\x1e'));
    var root = message.RootElement;
    var type = root.TryGetProperty("type", out var t) ? t.GetInt32() : 0;
    if (type == HubProtocolConstants.PingMessageType)
        return;
    if (type == HubProtocolConstants.InvocationMessageType)
        Print($"<- {root.GetProperty("target").GetString()} {(root.TryGetProperty("arguments", out var a) ? a.GetRawText() : "[]")}");
    else
        Print($"<- {(type == HubProtocolConstants.CompletionMessageType ? "Completion" : type == HubProtocolConstants.CloseMessageType ? "Close" : $"type {type}")} {root.GetRawText()}");
}
