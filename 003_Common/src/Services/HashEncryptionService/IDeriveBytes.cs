/*
 * Mirrors .NET DeriveBytes: GetBytes(cb) yields cb bytes, and Reset restarts the output.
 */
using System;
using Common.Infrastructure;

namespace Common.Services.HashEncryptionService
{
    [NoIocRegistrationRequired]
    public interface IDeriveBytes : IDisposable
    {
        byte[] GetBytes(int cb);

        void Reset();
    }
}
