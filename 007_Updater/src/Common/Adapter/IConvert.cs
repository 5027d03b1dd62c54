/*
 * Converts an object to a requested runtime Type and returns the result as object.
 */
using System;

namespace Updater.Common.Adapter
{
    public interface IConvert
    {
        object ChangeType(object value, Type type);
    }
}
