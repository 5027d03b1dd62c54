/*
 * Forwards to Convert.ChangeType, which throws when the value cannot be converted to the target
 * type.
 */
using System;

namespace Updater.Common.Adapter
{
  public class ConvertAdapter : IConvert
  {
    public object ChangeType(object value, Type type)
    {
      return Convert.ChangeType(value, type);
    }
  }
}
