/*
 * Gives injectable access to the running assembly, its version and the program path, so callers
 * can swap in fakes.
 */
using System.Reflection;

namespace Common.Adapter;

//This class is needed to unit test some classes
public class AssemblyFactory : IAssemblyFactory
{
    public IAssembly GetExecutingAssembly()
    {
        // GetExecutingAssembly runs inside this class, so it reports the assembly that contains
        // this class, not the caller's.
        return new AssemblyAdapter(Assembly.GetExecutingAssembly());
    }

    public Version? GetExecutingAssemblyVersion()
    {
        return Assembly.GetExecutingAssembly().GetName().Version;
    }

    public string? GetExecutingAssemblyLocation()
    {
        // Returns the first command-line argument, which is the program's own path, not
        // Assembly.Location.
        return Environment.GetCommandLineArgs()[0];
    }
}
