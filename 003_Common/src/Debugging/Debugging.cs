using System.Diagnostics;

namespace Common.Debugging
{
  /// <summary>
  /// For values a configuration does not define: stops in an attached debugger, else gives empty.
  /// </summary>
  public static class Debugging
  {
    public static string BreakOrReturnEmptyString()
    {
      if (Debugger.IsAttached)
        Debugger.Break();
      return string.Empty;
    }
  }
}
