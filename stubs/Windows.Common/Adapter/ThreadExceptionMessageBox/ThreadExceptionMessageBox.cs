// Stands in for the WinForms ThreadExceptionDialog: the exception goes to the app's log and
// standard error, and the dialog answers its default button, Continue (Ignore).
using NLog;

namespace Windows.Common.Adapter.ThreadExceptionMessageBox;

public class ThreadExceptionMessageBox : IThreadExceptionMessageBox
{
    public DialogResult Show(Exception exception)
    {
        UserMessage.Write(LogLevel.Error, AppDomain.CurrentDomain.FriendlyName, exception.Message, exception);
        return DialogResult.Ignore;
    }
}
