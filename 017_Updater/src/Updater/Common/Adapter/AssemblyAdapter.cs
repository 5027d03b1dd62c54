/*
 * Wraps a reflection Assembly behind IAssembly so callers can read its on-disk Location without
 * using reflection themselves.
 */
using System.Reflection;

namespace Updater.Common.Adapter
{
  public class AssemblyAdapter : IAssembly
  {
    private readonly Assembly _assembly;

    public AssemblyAdapter(Assembly assembly)
    {
      _assembly = assembly;
    }

    #region IAssembly Implementation

    public string Location
    {
      get { return _assembly.Location; }
    }

    #endregion
  }
}
