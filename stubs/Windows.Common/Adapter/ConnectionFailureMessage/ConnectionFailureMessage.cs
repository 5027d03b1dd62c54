// Stands in for the WinForms error box that reports a broken engine connection: the text goes to
// the app's log and standard error.
using NLog;

namespace Windows.Common.Adapter.ConnectionFailureMessage;

public class ConnectionFailureMessage : IConnectionFailureMessage
{
    public void ShowMessage(string caption, string text) => UserMessage.Write(LogLevel.Error, caption, text);
}
