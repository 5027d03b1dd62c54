/*
 * Builds the two endpoint URIs, one for each direction, from a port number.
 */
using System;

namespace Core.IPC
{
    public interface ISyncPipeEndpointProvider
    {
        Uri SyncToAppEndPoint(int port);
        Uri AppToSyncEndPoint(int port);
    }
}
