using System;
using Common.Infrastructure;

namespace Common.Adapter
{
    /// <summary>
    /// Runs its callback on a pool thread until disposed; created by IThreadedTimerFactory.
    /// </summary>
    [NoIocRegistrationRequired]
    public interface IThreadedTimer : IDisposable
    {
    }
}
