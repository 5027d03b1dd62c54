/*
 * Wraps text reading from a file: the factory opens a reader for a path, which then reads
 * everything asynchronously and closes.
 */
using System;
using System.Threading.Tasks;
using Common.Infrastructure;

namespace Common.Adapter
{
    [NoIocRegistrationRequired]
    public interface IStreamReader : IDisposable
    {
        Task<string> ReadToEndAsync();
        void Close();
    }

    public interface IStreamReaderFactory
    {
        IStreamReader NewStreamReader(string pathToFile);
    }
}
