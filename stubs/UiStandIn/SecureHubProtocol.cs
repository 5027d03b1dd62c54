// Stands in for the UI's side of the app's "fenbenix-secure" hub protocol (005_Hub's
// CryptoHubProtocol): each SignalR JSON message, record separator included, is encrypted by
// SessionCrypto and sent as hex text followed by ';'. Every message the app sends is handed,
// decrypted, to the print callback before SignalR's JSON protocol parses it.
using System.Buffers;
using System.Text;
using Microsoft.AspNetCore.Connections;
using Microsoft.AspNetCore.SignalR;
using Microsoft.AspNetCore.SignalR.Protocol;

namespace UiStandIn;

public class SecureHubProtocol(SessionCrypto crypto, Action<string> onReceived) : IHubProtocol
{
    private const byte RecordSeparator = 0x3B;
    private readonly JsonHubProtocol _json = new();

    public string Name => "fenbenix-secure";

    // The app's side accepts the versions its JSON protocol accepts.
    public int Version => 1;

    public TransferFormat TransferFormat => TransferFormat.Text;

    public bool IsVersionSupported(int version) => _json.IsVersionSupported(version);

    public ReadOnlyMemory<byte> GetMessageBytes(HubMessage message) => HubProtocolExtensions.GetMessageBytes(this, message);

    public bool TryParseMessage(ref ReadOnlySequence<byte> input, IInvocationBinder binder, out HubMessage message)
    {
        var position = input.PositionOf(RecordSeparator);
        if (position == null)
        {
            message = null;
            return false;
        }
        var payload = Encoding.UTF8.GetString(input.Slice(0, position.Value));
        input = input.Slice(input.GetPosition(1, position.Value));

        var json = crypto.Decrypt(payload);
        onReceived(json);
        var jsonInput = new ReadOnlySequence<byte>(Encoding.UTF8.GetBytes(json));
        return _json.TryParseMessage(ref jsonInput, binder, out message);
    }

    public void WriteMessage(HubMessage message, IBufferWriter<byte> output)
    {
        var json = new ArrayBufferWriter<byte>();
        _json.WriteMessage(message, json);
        output.Write(Encoding.UTF8.GetBytes(crypto.Encrypt(Encoding.UTF8.GetString(json.WrittenSpan))));
        output.Write([RecordSeparator]);
    }
}
