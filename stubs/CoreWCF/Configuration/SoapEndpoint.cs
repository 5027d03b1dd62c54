// Stands in for CoreWCF (not served by the package registry): answers one endpoint's SOAP 1.1
// requests the way a System.ServiceModel BasicHttpBinding client sends and reads them.
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using CoreWCF.Channels;
using CoreWCF.Description;
using CoreWCF.Dispatcher;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SM = System.ServiceModel;

namespace CoreWCF.Configuration;

internal sealed class SoapEndpoint
{
    private const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";
    private const string DispatcherNs = "http://schemas.microsoft.com/net/2005/12/windowscommunicationfoundation/dispatcher";
    private static readonly ConditionalWeakTable<object, SemaphoreSlim> InstanceLocks = new();

    private sealed record Operation(MethodInfo Method, string Name, bool IsOneWay);

    private readonly Type _serviceType;
    private readonly Binding _binding;
    private readonly string _ns;
    private readonly Dictionary<string, Operation> _operations = new();
    private readonly bool _includeExceptionDetail;
    private readonly ChannelDispatcher _channelDispatcher = new();

    public string Path { get; }

    public SoapEndpoint(Type serviceType, Type contractType, Binding binding, Uri address)
    {
        _serviceType = serviceType;
        _binding = binding;
        Path = (address.IsAbsoluteUri ? Uri.UnescapeDataString(address.AbsolutePath) : "/" + address.OriginalString.TrimStart('/')).TrimEnd('/');
        _includeExceptionDetail = serviceType.GetCustomAttribute<ServiceBehaviorAttribute>()?.IncludeExceptionDetailInFaults == true;

        var contract = contractType.GetCustomAttribute<SM.ServiceContractAttribute>()
            ?? throw new InvalidOperationException($"{contractType} has no [ServiceContract].");
        _ns = contract.Namespace ?? "http://tempuri.org/";
        var name = contract.Name ?? contractType.Name;
        foreach (var method in contractType.GetMethods())
        {
            if (method.GetCustomAttribute<SM.OperationContractAttribute>() is not { } op)
                continue;
            var opName = op.Name ?? method.Name;
            _operations[op.Action ?? $"{(_ns.EndsWith('/') ? _ns : _ns + "/")}{name}/{opName}"] = new Operation(method, opName, op.IsOneWay);
        }

        var description = new ContractDescription(contractType, name, _ns);
        var endpoint = new ServiceEndpoint(description, binding, address);
        foreach (var behavior in contractType.GetCustomAttributes(true).OfType<IContractBehavior>())
        {
            behavior.Validate(description, endpoint);
            behavior.AddBindingParameters(description, endpoint, new BindingParameterCollection());
            behavior.ApplyDispatchBehavior(description, endpoint, new DispatchRuntime(_channelDispatcher));
        }
    }

    public async Task HandleAsync(HttpContext context)
    {
        var maxSize = (_binding as BasicHttpBinding)?.MaxReceivedMessageSize ?? long.MaxValue;
        byte[] body;
        try
        {
            using var timeout = new CancellationTokenSource(_binding.ReceiveTimeout);
            body = await ReadBodyAsync(context.Request, maxSize, timeout.Token);
        }
        catch (OperationCanceledException)
        {
            context.Abort();
            return;
        }
        if (body == null)
        {
            context.Response.StatusCode = StatusCodes.Status413RequestEntityTooLarge;
            return;
        }

        var action = context.Request.Headers["SOAPAction"].ToString().Trim('"');
        if (!_operations.TryGetValue(action, out var operation))
        {
            await SendAsync(context, 500, w => WriteFault(w, MessageFault.CreateFault(
                new FaultCode("ActionNotSupported", "http://schemas.microsoft.com/ws/2005/05/addressing/none"),
                $"The message with Action '{action}' cannot be processed at the receiver: no operation of this endpoint has that action.")));
            return;
        }

        // A one-way call is acknowledged before the operation runs; its failures reach only
        // HandleError.
        if (operation.IsOneWay)
        {
            context.Response.StatusCode = StatusCodes.Status202Accepted;
            context.Response.ContentLength = 0;
            await context.Response.CompleteAsync();
        }

        object result;
        try
        {
            result = await InvokeAsync(context.RequestServices, operation, ReadArguments(body, operation));
        }
        catch (Exception e)
        {
            var error = e is TargetInvocationException { InnerException: { } inner } ? inner : e;
            Message fault = null;
            if (!operation.IsOneWay)
            {
                foreach (var handler in _channelDispatcher.ErrorHandlers)
                    handler.ProvideFault(error, MessageVersion.Soap11, ref fault);
                await SendAsync(context, 500, w => WriteFault(w, (fault ?? Message.CreateMessage(MessageVersion.Soap11, DefaultFault(error), null)).Fault));
            }
            foreach (var handler in _channelDispatcher.ErrorHandlers)
                if (handler.HandleError(error))
                    break;
            return;
        }

        if (!operation.IsOneWay)
            await SendAsync(context, 200, w =>
            {
                w.WriteStartElement(operation.Name + "Response", _ns);
                if (operation.Method.ReturnType != typeof(void))
                    new DataContractSerializer(operation.Method.ReturnType, operation.Name + "Result", _ns).WriteObject(w, result);
                w.WriteEndElement();
            });
    }

    private static async Task<byte[]> ReadBodyAsync(HttpRequest request, long maxSize, CancellationToken token)
    {
        if (request.ContentLength > maxSize)
            return null;
        using var buffer = new MemoryStream();
        var chunk = new byte[16384];
        int read;
        while ((read = await request.Body.ReadAsync(chunk, token)) > 0)
        {
            if (buffer.Length + read > maxSize)
                return null;
            buffer.Write(chunk, 0, read);
        }
        return buffer.ToArray();
    }

    /// <summary>Parameters are the wrapper element's children, named after them, in the contract namespace.</summary>
    private object[] ReadArguments(byte[] body, Operation operation)
    {
        var parameters = operation.Method.GetParameters();
        var args = parameters.Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray();
        using var reader = XmlDictionaryReader.CreateTextReader(body, XmlDictionaryReaderQuotas.Max);
        reader.MoveToContent();
        reader.ReadStartElement("Envelope", Soap);
        // In this stub the SOAP Header is skipped unread. The WCF dispatcher reads the headers and
        // answers with a MustUnderstand fault when a header marked mustUnderstand is not
        // understood.
        if (reader.MoveToContent() == XmlNodeType.Element && reader.IsStartElement("Header", Soap))
            reader.Skip();
        reader.MoveToContent();
        reader.ReadStartElement("Body", Soap);
        reader.MoveToContent();
        if (!reader.IsStartElement(operation.Name, _ns))
            throw new SerializationException($"Expected element '{operation.Name}' in namespace '{_ns}' as the body of the request, found '{reader.LocalName}' in '{reader.NamespaceURI}'.");
        if (reader.IsEmptyElement)
            return args;
        reader.ReadStartElement();
        while (reader.MoveToContent() == XmlNodeType.Element)
        {
            var index = reader.NamespaceURI == _ns ? Array.FindIndex(parameters, p => p.Name == reader.LocalName) : -1;
            if (index < 0)
                reader.Skip();
            else
                args[index] = new DataContractSerializer(parameters[index].ParameterType, parameters[index].Name!, _ns).ReadObject(reader, false);
        }
        return args;
    }

    /// <summary>
    /// A service found in the host's services is shared and called one call at a time (the default
    /// single concurrency); otherwise a new instance serves this call and is disposed after it.
    /// </summary>
    private async Task<object> InvokeAsync(IServiceProvider services, Operation operation, object[] args)
    {
        var shared = services.GetService(_serviceType);
        if (shared == null)
        {
            var instance = ActivatorUtilities.CreateInstance(services, _serviceType);
            try { return operation.Method.Invoke(instance, args); }
            finally { (instance as IDisposable)?.Dispose(); }
        }
        var instanceLock = InstanceLocks.GetValue(shared, _ => new SemaphoreSlim(1));
        await instanceLock.WaitAsync();
        try { return operation.Method.Invoke(shared, args); }
        finally { instanceLock.Release(); }
    }

    private MessageFault DefaultFault(Exception error)
    {
        if (error is FaultException fault)
            return fault.CreateMessageFault();
        var code = new FaultCode("InternalServiceFault", DispatcherNs);
        return _includeExceptionDetail
            ? MessageFault.CreateFault(code, new FaultReason(error.Message), new SM.ExceptionDetail(error))
            : MessageFault.CreateFault(code, "The server was unable to process the request due to an internal error.");
    }

    private static void WriteFault(XmlDictionaryWriter writer, MessageFault fault)
    {
        writer.WriteStartElement("s", "Fault", Soap);
        writer.WriteStartElement("faultcode", "");
        var code = fault.Code;
        if (code.Namespace is "" or Soap)
            writer.WriteString(code.Name switch { "Sender" => "s:Client", "Receiver" => "s:Server", _ => code.Namespace == Soap ? "s:" + code.Name : code.Name });
        else
        {
            writer.WriteXmlnsAttribute("a", code.Namespace);
            writer.WriteString("a:" + code.Name);
        }
        writer.WriteEndElement();
        writer.WriteStartElement("faultstring", "");
        writer.WriteAttributeString("xml", "lang", null, "en-US");
        writer.WriteString(fault.Reason.ToString());
        writer.WriteEndElement();
        if (fault.Detail != null)
        {
            writer.WriteStartElement("detail", "");
            new DataContractSerializer(fault.Detail.GetType()).WriteObject(writer, fault.Detail);
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }

    private async Task SendAsync(HttpContext context, int status, Action<XmlDictionaryWriter> writeBody)
    {
        using var buffer = new MemoryStream();
        using (var writer = XmlDictionaryWriter.CreateTextWriter(buffer, new UTF8Encoding(false), false))
        {
            writer.WriteStartElement("s", "Envelope", Soap);
            writer.WriteStartElement("s", "Body", Soap);
            writeBody(writer);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        context.Response.StatusCode = status;
        context.Response.ContentType = "text/xml; charset=utf-8";
        context.Response.ContentLength = buffer.Length;
        using var timeout = new CancellationTokenSource(_binding.SendTimeout);
        try { await context.Response.Body.WriteAsync(buffer.GetBuffer().AsMemory(0, (int)buffer.Length), timeout.Token); }
        catch (OperationCanceledException) { context.Abort(); }
    }
}
