// Stands in for CoreWCF (not served by the package registry): the binding, service attribute and
// fault types of the CoreWCF namespace that the hosts call.
using CoreWCF.Channels;

namespace CoreWCF;

/// <summary>SOAP 1.1 over HTTP, what a System.ServiceModel BasicHttpBinding client speaks.</summary>
public class BasicHttpBinding : Binding
{
    /// <summary>Larger requests are refused with 413, as a WCF HTTP transport does.</summary>
    public long MaxReceivedMessageSize { get; set; } = 65536;
}

/// <summary>
/// Instances the host makes itself live for one call (BasicHttpBinding has no session); a service
/// instance taken from DI is shared and, with the default single concurrency, serves one call at a
/// time.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ServiceBehaviorAttribute : Attribute
{
    /// <summary>When set, a fault carries the exception's message and an ExceptionDetail.</summary>
    public bool IncludeExceptionDetailInFaults { get; set; }
}

public class FaultCode(string name, string ns = "")
{
    public string Name { get; } = name;
    public string Namespace { get; } = ns;
}

public class FaultReason(string text)
{
    public override string ToString() => text;
}

/// <summary>Thrown by a service to send this fault to the client as is.</summary>
public class FaultException(FaultReason reason, FaultCode code) : Exception(reason.ToString())
{
    public FaultException(string reason) : this(new FaultReason(reason), new FaultCode("Sender")) { }

    public FaultCode Code { get; } = code;
    public FaultReason Reason { get; } = reason;

    public MessageFault CreateMessageFault() => MessageFault.CreateFault(Code, Reason);
}
