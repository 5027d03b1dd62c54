/*
 * Wraps a System.Version and implements IComparable, so versions can be ordered.
 */
using System;

namespace Updater.Common.Adapter
{
    public interface IVersion : IComparable
    {
        Version Instance { get; }
    }
}
