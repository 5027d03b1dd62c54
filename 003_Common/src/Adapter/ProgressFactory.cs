/*
 * Creates a new Progress<T> per call, with or without a report handler.
 */
using System;

namespace Common.Adapter;

public class ProgressFactory : IProgressFactory
{
    public IProgress<T> CreateProgress<T>() => new Progress<T>();

    public IProgress<T> CreateProgress<T>(Action<T> action) => new Progress<T>(action);
}
