/*
 * Text writer for Internet Message Format output. It writes raw text or whole logical lines,
 * flushes, and returns the accumulated text through GetText.
 */
using Common.Infrastructure;

namespace App.Core.BackupAndRestore.InternetMessageFormatWriter
{
    [NoIocRegistrationRequired]
    public interface IInternetMessageFormatWriter
    {
        void WriteLogicalLine(string content);

        void Flush();

        void Write(string content);

        string GetText();
    }
}
