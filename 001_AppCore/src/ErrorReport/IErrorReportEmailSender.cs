/*
 * Sends an email with one attachment, returning a success flag.
 */
namespace App.Core.ErrorReport
{
    public interface IErrorReportEmailSender
    {
        Task<bool> SendEmailWithAttachmentAsync(string attachment);
    }
}
