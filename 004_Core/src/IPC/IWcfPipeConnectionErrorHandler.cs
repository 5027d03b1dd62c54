/*
 * Declares a wrapper for pipe calls, in void and value-returning forms, and a separate Recover
 * operation.
 */
using System;

namespace Core.IPC
{
    public interface IWcfPipeConnectionErrorHandler
    {
        void Wrap(Action action);
        T Wrap<T>(Func<T> func);
    }

    public interface IWcfPipeRecoveryHandler
    {
        void Recover();
    }
}
