// Stands in for the WinForms MessageBox adapter: the text goes to the app's log and standard
// error, and the box answers the button its caller marks as default.
namespace Windows.Common.Adapter;

public class MessageBoxDecoratorAdapter : IMessageBox
{
    public DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
        UserMessage.Write(UserMessage.LevelOf(icon), caption, text);
        return UserMessage.DefaultAnswer(buttons, defaultButton);
    }
}
