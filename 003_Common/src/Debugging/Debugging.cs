using System.Diagnostics;

namespace Common.Debugging
{
  /// <summary>
  /// Stops in an attached debugger; for values a configuration does not define it then gives empty.
  /// </summary>
  public static class Debugging
  {
    public static string BreakOrReturnEmptyString()
    {
      if (Debugger.IsAttached)
        Debugger.Break();
      return string.Empty;
    }

    public static void BreakIfIsAttached()
    {
      if (Debugger.IsAttached)
        Debugger.Break();
    }
  }
}
