// Stands in for the WinForms dialogs of the Windows desktop adapters: with no window system to
// show them on, a dialog's text goes to the app's log and to standard error.
using NLog;

namespace Windows.Common.Adapter;

internal static class UserMessage
{
    private static readonly Logger Log = LogManager.GetLogger("Windows.Common");

    public static void Write(LogLevel level, string caption, string text, Exception exception = null)
    {
        Log.Log(level, exception, "{0}: {1}", caption, text);
        Console.Error.WriteLine(exception == null ? $"{caption}: {text}" : $"{caption}: {text}{Environment.NewLine}{exception}");
    }

    /// <summary>
    /// The button a dialog answers with when its user takes the default: the one marked default,
    /// or the first button where the mark points past the last one.
    /// </summary>
    public static DialogResult DefaultAnswer(MessageBoxButtons buttons, MessageBoxDefaultButton defaultButton)
    {
        DialogResult[] answers = buttons switch
        {
            MessageBoxButtons.OKCancel => [DialogResult.OK, DialogResult.Cancel],
            MessageBoxButtons.AbortRetryIgnore => [DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore],
            MessageBoxButtons.YesNoCancel => [DialogResult.Yes, DialogResult.No, DialogResult.Cancel],
            MessageBoxButtons.YesNo => [DialogResult.Yes, DialogResult.No],
            MessageBoxButtons.RetryCancel => [DialogResult.Retry, DialogResult.Cancel],
            _ => [DialogResult.OK]
        };
        var index = (int)defaultButton;
        return index < answers.Length ? answers[index] : answers[0];
    }

    public static LogLevel LevelOf(MessageBoxIcon icon) => icon switch
    {
        MessageBoxIcon.Error => LogLevel.Error,
        MessageBoxIcon.Warning => LogLevel.Warn,
        _ => LogLevel.Info
    };
}
