/*
 * Creates an Internet Message Format writer.
 */
namespace App.Core.BackupAndRestore.InternetMessageFormatWriter
{
    public interface IInternetMessageFormatWriterFactory
    {
        IInternetMessageFormatWriter CreateWriter();
    }
}
