// Stands in for CoreWCF (not served by the package registry): the CoreWCF.Channels types an error
// handler and the hosts see. Only SOAP 1.1 fault messages are represented.
namespace CoreWCF.Channels;

public abstract class Binding
{
    /// <summary>Time allowed to read a request.</summary>
    public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);

    /// <summary>Time allowed to write a reply.</summary>
    public TimeSpan SendTimeout { get; set; } = TimeSpan.FromMinutes(1);
}

public sealed class BindingParameterCollection;

public sealed class MessageVersion
{
    private MessageVersion() { }

    /// <summary>SOAP 1.1 without WS-Addressing, the BasicHttpBinding message version.</summary>
    public static MessageVersion Soap11 { get; } = new();
}

public class MessageFault
{
    public FaultCode Code { get; private init; }
    public FaultReason Reason { get; private init; }
    /// <summary>Written into the fault's detail element with DataContractSerializer.</summary>
    internal object Detail { get; private init; }

    public static MessageFault CreateFault(FaultCode code, string reason) => CreateFault(code, new FaultReason(reason));
    public static MessageFault CreateFault(FaultCode code, FaultReason reason) => CreateFault(code, reason, null);
    public static MessageFault CreateFault(FaultCode code, FaultReason reason, object detail) =>
        new() { Code = code, Reason = reason, Detail = detail };
}

/// <summary>A reply message; here always a fault, the only message an error handler makes.</summary>
public class Message
{
    internal MessageFault Fault { get; private init; }
    public bool IsFault => true;

    public static Message CreateMessage(MessageVersion version, MessageFault fault, string action) => new() { Fault = fault };
}
