/*
 * WebSocket client contract. Events report doorbell messages, with or without arguments, as well
 * as overflow, connection-error and permission-change messages. The connection is opened and
 * closed explicitly, pids are subscribed or resubscribed, and IsClosed reports the state.
 */
using AutoMapper;
using Newtonsoft.Json;
using Sync.Synchronization;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using WebSocket4Net;

namespace Sync.WebSocket
{
    public interface IWebSocketClient
    {
        event EventHandler<DoorBellMessageReceivedEventArgs> DoorBellMessageReceivedWithArgs;
        event EventHandler DoorBellMessageReceived;
        event EventHandler OverflowMessageReceived;
        event EventHandler WebsocketConnectionErrorOccurred;
        event EventHandler UserPermissionsChangedMessageReceived;
        string UserPermissionsChangedEventName();
        void OpenConnection();
        /// <summary>
        /// When the caller omits propertyName, CallerMemberName fills it with the calling member's
        /// name.
        /// </summary>
        void CloseConnection([CallerMemberName] string propertyName = null);
        void SubscribeAsync(IEnumerable<string> pids);
        void ReSubscribeAsync();
        bool IsClosed();
    }
}
