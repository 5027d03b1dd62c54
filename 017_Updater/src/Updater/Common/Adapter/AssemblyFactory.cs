/*
 * Returns an IAssembly for the assembly that contains this factory, not for the caller's assembly.
 */
using System.Reflection;

namespace Updater.Common.Adapter
{
  public class AssemblyFactory : IAssemblyFactory
  {
    public IAssembly GetExecutingAssembly()
    {
      return new AssemblyAdapter(Assembly.GetExecutingAssembly());
    }
  }
}
