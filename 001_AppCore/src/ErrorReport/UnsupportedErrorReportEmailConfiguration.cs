/*
 * Email configuration for setups that do not send error report mail. Every property throws
 * NotSupportedException when read, so ErrorReportEmailSender fails at its first configuration read
 * instead of sending.
 */
using System;

namespace App.Core.ErrorReport
{
    public class UnsupportedErrorReportEmailConfiguration : IErrorReportEmailConfiguration
    {
        public string From => throw new NotSupportedException();
        public string To => throw new NotSupportedException();
        public string SmtpHost => throw new NotSupportedException();
        public int SmtpPort => throw new NotSupportedException();
        public string SmtpUser => throw new NotSupportedException();
        public string SmtpUserPassword => throw new NotSupportedException();
    }
}
