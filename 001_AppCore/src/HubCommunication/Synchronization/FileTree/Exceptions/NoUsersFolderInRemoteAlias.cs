/*
 * Exception type that carries only a message, passed straight to the base Exception constructor.
 */
namespace App.Core.HubCommunication.Synchronization.FileTree.Exceptions;

public class NoUsersFolderInRemoteAlias : Exception
{
    public NoUsersFolderInRemoteAlias (string message) : base(message)
    {
        
    }
}
