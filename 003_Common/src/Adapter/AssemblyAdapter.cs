/*
 * Wraps the given Assembly behind IAssembly, passing Location and GetName through unchanged.
 */
using System.Reflection;

namespace Common.Adapter;

public class AssemblyAdapter : IAssembly
{
    private readonly Assembly _assembly;

    public AssemblyAdapter(Assembly assembly)
    {
        _assembly = assembly;
    }

    public string Location => _assembly.Location;

    public AssemblyName GetName() => _assembly.GetName();
}
