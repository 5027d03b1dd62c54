/*
 * Creates IProgress<T> reporters, optionally given an action to handle reported values.
 */
using System;

namespace Common.Adapter
{
    public interface IProgressFactory
    {
        IProgress<T> CreateProgress<T>();
        IProgress<T> CreateProgress<T>(Action<T> action);
    }
}
