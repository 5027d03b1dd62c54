using System.Net;
using System.Net.Mail;

namespace Common.Adapter
{
    public interface ISmtpClient
    {
        /// <summary>
        /// Indicates whether the SMTP client uses the Secure Sockets Layer (SSL) protocol
        /// to encrypt the SMTP connection.
        /// </summary>
        bool EnableSsl { get; set; }

        /// <summary>
        /// Gets or sets the credentials used to authenticate the sender.
        /// </summary>
        ICredentialsByHost Credentials { get; set; }

        /// <summary>
        /// Gets or sets the name or IP address of the host used for SMTP transactions.
        /// </summary>
        string Host { get; set; }

        /// <summary>
        /// Gets or sets the port used for SMTP transactions.
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// Sends the specified message to an SMTP server for delivery. The message sender, recipients, subject, and message body are specified using a System.Net.Mail.MailMessage object.
        /// </summary>
        /// <param name="message"></param>
        void Send(MailMessage message);
    }
}
