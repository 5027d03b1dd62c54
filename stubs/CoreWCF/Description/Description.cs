// Stands in for CoreWCF (not served by the package registry): the behavior and description types
// of CoreWCF.Description that the hosts name.
using CoreWCF.Channels;
using CoreWCF.Dispatcher;

namespace CoreWCF.Description;

/// <summary>A behavior for every service of a host, registered in its services.</summary>
public interface IServiceBehavior;

/// <summary>
/// Builds metadata addresses from the request's Host header. This host publishes no metadata (that
/// takes ServiceMetadataBehavior.HttpGetEnabled, which nothing sets), so there is nothing to rewrite.
/// </summary>
public class UseRequestHeadersForMetadataAddressBehavior : IServiceBehavior;

/// <summary>
/// A contract attribute implementing this is applied to each endpoint of that contract when the
/// endpoint is added, before it serves requests.
/// </summary>
public interface IContractBehavior
{
    void AddBindingParameters(ContractDescription contractDescription, ServiceEndpoint endpoint, BindingParameterCollection bindingParameters);
    void ApplyClientBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, ClientRuntime clientRuntime);
    void ApplyDispatchBehavior(ContractDescription contractDescription, ServiceEndpoint endpoint, DispatchRuntime dispatchRuntime);
    void Validate(ContractDescription contractDescription, ServiceEndpoint endpoint);
}

public sealed class ContractDescription(Type contractType, string name, string ns)
{
    public Type ContractType { get; } = contractType;
    public string Name { get; } = name;
    public string Namespace { get; } = ns;
}

public sealed class ServiceEndpoint(ContractDescription contract, Binding binding, Uri listenUri)
{
    public ContractDescription Contract { get; } = contract;
    public Binding Binding { get; } = binding;
    public Uri ListenUri { get; } = listenUri;
}
