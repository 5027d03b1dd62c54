/*
 * Uses a named mutex to tell whether another holder already owns it. The mutex is opened if one
 * with the id exists, and otherwise created without an owner.
 */
using System;
using System.Threading;
using Common.Services.AppService;

namespace Sync.Infrastructure
{
    public class SyncProgramMutex : ISyncProgramMutex
    {
        private const int MillisecondsTimeout = 0;
        private readonly IAppService _appService;
        private Mutex _mutex;

        public SyncProgramMutex(IAppService appService)
        {
            _appService = appService;
        }

        public bool IsAlreadyRunning()
        {
            InitializeMutexIfNotExists();

            // A zero timeout tests without waiting. On success this thread owns the mutex, and a
            // repeat call on the same thread succeeds again because mutexes are reentrant.
            if (!_mutex.WaitOne(MillisecondsTimeout))
            {
                return true;
            }

            GC.KeepAlive(_mutex);
            return false;
        }

        private void InitializeMutexIfNotExists()
        {
            if (Mutex.TryOpenExisting(_appService.SyncProgramMutexId, out _mutex))
            {
                return;
            }

            _mutex = new Mutex(false, _appService.SyncProgramMutexId);
        }
    }
}
