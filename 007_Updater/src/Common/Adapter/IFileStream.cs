/*
 * Exposes the underlying FileStream through Instance and is disposable, so callers release it with
 * a using block.
 */
using System;
using System.IO;

namespace Updater.Common.Adapter
{
    public interface IFileStream : IDisposable
    {
        FileStream Instance { get; }
    }
}
