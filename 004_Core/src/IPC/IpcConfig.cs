using System;

namespace Core.IPC
{
    /// <summary>
    /// Binding limits shared by both ends of the app/sync channels, so large messages get through.
    /// </summary>
    public static class IpcConfig
    {
        public const long MaxReceivedMessageSize = int.MaxValue;
        public static readonly TimeSpan ReceiveTimeout = TimeSpan.FromMinutes(10);
        public static readonly TimeSpan SendTimeout = TimeSpan.FromMinutes(10);
    }
}
