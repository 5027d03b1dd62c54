namespace Core.IPC;

/// <summary>
/// A call over the pipe between the app and the sync process failed; the inner exception tells
/// how.
/// </summary>
public class IpcCommunicationException : Exception
{
    public IpcCommunicationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
