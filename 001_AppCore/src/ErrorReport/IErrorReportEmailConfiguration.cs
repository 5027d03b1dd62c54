/*
 * SMTP server settings and sender and recipient addresses for mailing error reports.
 */
namespace App.Core.ErrorReport
{
    public interface IErrorReportEmailConfiguration
    {
        string From { get; }

        string To { get; }

        string SmtpHost { get; }

        int SmtpPort { get; }

        string SmtpUser { get; }

        string SmtpUserPassword { get; }
    }
}
