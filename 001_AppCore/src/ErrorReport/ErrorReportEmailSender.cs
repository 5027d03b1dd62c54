/*
 * Sends the error report zip as an email attachment over SMTP, using sender, recipient and server
 * settings from the configuration. The async entry point runs the blocking send on a thread-pool
 * thread. It returns false when the attachment file is missing or the SMTP send throws, and true
 * once Send returns.
 */
using Common.Adapter;
using Common.Logging;

using System;
using System.Net;
using System.Net.Mail;
using System.Threading.Tasks;

namespace App.Core.ErrorReport
{
    public class ErrorReportEmailSender : IErrorReportEmailSender
    {
        private readonly ISmtpClient _smtpClient;
        private readonly IErrorReportEmailConfiguration _errorReportEmailConfiguration;
        private readonly IFileInfoFactory _fileInfoFactory;
        private readonly ILogger _logger;

        public ErrorReportEmailSender(ISmtpClient smtpClient, IErrorReportEmailConfiguration errorReportEmailConfiguration,
            IFileInfoFactory fileInfoFactory, ILogger logger)
        {
            _smtpClient = smtpClient;
            _errorReportEmailConfiguration = errorReportEmailConfiguration;
            _fileInfoFactory = fileInfoFactory;
            _logger = logger;
        }

        public async Task<bool> SendEmailWithAttachmentAsync(string attachment)
        {
            return await Task.Run(() => SendEmailWithAttachment(attachment));
        }

        private bool SendEmailWithAttachment(string attachment)
        {
            // From and To are read before the attachment check. A configuration that throws on
            // read, such as UnsupportedErrorReportEmailConfiguration, therefore fails here, and
            // the exception reaches the caller instead of a false result.
            var message = new MailMessage(_errorReportEmailConfiguration.From, _errorReportEmailConfiguration.To);
            if (!_fileInfoFactory.NewFileInfo(attachment).Exists)
            {
                _logger.Error("Error report attachment does not exist.");
                return false;
            }
            
            var attachmentInformation = new Attachment(attachment);
            message.Attachments.Add(attachmentInformation);
            // The client is configured on every send, after the attachment is added. Credentials,
            // host and port are therefore re-read from the configuration each time.
            InitializeClient();
            return SendMail(message);
        }

        private void InitializeClient()
        {
            _smtpClient.Credentials = new NetworkCredential(_errorReportEmailConfiguration.SmtpUser,
                _errorReportEmailConfiguration.SmtpUserPassword);
            _smtpClient.Host = _errorReportEmailConfiguration.SmtpHost;
            _smtpClient.Port = _errorReportEmailConfiguration.SmtpPort;
            // SSL is always enabled; the configuration has no setting for it.
            _smtpClient.EnableSsl = true;
        }

        /// <summary>
        /// Any exception from Send is logged and turned into false.
        /// ErrorReportController.SendPerMail then throws its own exception for that result.
        /// </summary>
        private bool SendMail(MailMessage msg)
        {
            try
            {
                _smtpClient.Send(msg);
                return true;
            }
            catch (Exception exception)
            {
                _logger.Error("Error sending error report.", exception);
                return false;
            }
        }
    }
}
