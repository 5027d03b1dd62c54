/*
 * Exposes one SmtpClient through ISmtpClient: the properties read and write the client directly,
 * and Send uses whatever host, port, SSL setting and credentials are set at that moment.
 */
using System.Net;
using System.Net.Mail;

namespace Common.Adapter;

public class SmtpClientAdapter : ISmtpClient
{
    /// <summary>
    /// Created once per adapter, so settings persist across every later Send.
    /// </summary>
    private readonly SmtpClient _smtpClient = new SmtpClient();

    public bool EnableSsl
    {
        get => _smtpClient.EnableSsl;
        set => _smtpClient.EnableSsl = value;
    }

    public ICredentialsByHost Credentials
    {
        get => _smtpClient.Credentials;
        set => _smtpClient.Credentials = value;
    }

    public string Host
    {
        get => _smtpClient.Host;
        set => _smtpClient.Host = value;
    }

    public int Port
    {
        get => _smtpClient.Port;
        set => _smtpClient.Port = value;
    }

    public void Send(MailMessage message) => _smtpClient.Send(message);
}
