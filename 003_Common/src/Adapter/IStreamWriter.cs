/*
 * Wraps text writing to a file: the factory opens a writer for a path, which writes strings
 * asynchronously and closes.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IStreamWriter : IDisposable
    {
        Task WriteAsync(string text);
        void Close();
    }

    public interface IStreamWriterFactory
    {
        IStreamWriter NewStreamWriter(string pathToFile);
    }
}
