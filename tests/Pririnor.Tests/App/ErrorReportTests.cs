using System.Diagnostics;
using System.IO.Compression;
using System.Net.Sockets;
using Xunit;

namespace Pririnor.Tests.App;

[Collection("AppRun")]
public class ErrorReportTests
{
    /// <summary>
    /// J15 as the user runs it, alice signed in: the collected report is saved as a zip of the
    /// app's data and logs without the user key, refused for a folder that can't be written, and
    /// mailed with the zip attached through a mail server on this machine (Debian's aiosmtpd, over
    /// STARTTLS with a certificate the app is told to trust); the error info has nothing to report;
    /// with the mail server gone, the mailing fails.
    /// </summary>
    [Fact]
    public void The_error_report_is_saved_refused_for_an_unwritable_folder_and_mailed()
    {
        using var run = new AppRun(ownServer: true);
        var mailServer = StartMailServer(run);
        try
        {
            run.Start();
            run.Call($"LoginRequest {{\"LoginCode\":\"{AppRun.LoginCode(run.ServerAddress)}\"}}", "<- LoginResponse");
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(run.DataFolder, "alice")).FullName, "userkey.k"), "key");

            Assert.Contains("\"CanBeSendPerMail\":true", run.Call("CollectErrorReportRequest", "<- ErrorReportSize"));
            var export = Directory.CreateDirectory(Path.Combine(run.Root, "export")).FullName;
            run.Call($"ExportErrorReportRequest {{\"UserExportDecision\":\"SaveLocally\",\"Path\":\"{export}\"}}", "<- ERROR_REPORT_ARCHIVE_CREATION_FINISHED");
            var zip = Assert.Single(Directory.GetFiles(export, "alice_*.zip"));
            using var archive = ZipFile.OpenRead(zip);
            var entries = archive.Entries.Select(e => e.FullName).ToList();
            Assert.Contains("Logs/log.txt", entries);
            Assert.Contains("Data/user.db", entries);
            Assert.DoesNotContain(entries, e => e.EndsWith("userkey.k"));

            run.Call("CollectErrorReportRequest", "<- ErrorReportSize");
            Assert.Contains("ErrorReportZipCreationFailedException", run.Call("ExportErrorReportRequest {\"UserExportDecision\":\"SaveLocally\",\"Path\":\"/proc/none\"}",
                "-> ExportErrorReportRequest failed"));

            run.Call("CollectErrorReportRequest", "<- ErrorReportSize");
            run.Call("ExportErrorReportRequest {\"UserExportDecision\":\"SendPerMail\",\"Path\":null}", "<- ERROR_REPORT_ARCHIVE_CREATION_FINISHED");
            var mail = File.ReadAllText(Assert.Single(Directory.GetFiles(Path.Combine(run.Root, "mail", "new"))));
            Assert.Contains("To: support@localhost", mail);
            Assert.Matches("Content-Type: application/octet-stream; name=alice_[-_0-9]+\\.zip", mail);

            Assert.Contains("{\"HasBackupErrors\":false,\"HasRestoreErrors\":false,", run.Call("GetErrorInfoRequest", "<- GetErrorInfoResponse"));

            mailServer.Kill();
            mailServer.WaitForExit();
            run.Call("CollectErrorReportRequest", "<- ErrorReportSize");
            run.Call("ExportErrorReportRequest {\"UserExportDecision\":\"SendPerMail\",\"Path\":null}", "-> ExportErrorReportRequest failed");
        }
        finally
        {
            mailServer.Kill();
        }
    }

    /// <summary>
    /// Debian's aiosmtpd on a free port, storing what it gets in the run's maildir "mail", with the
    /// certificate for localhost that .ci/run makes (SMTP_CERT_FILE, SMTP_KEY_FILE); the app's
    /// PRIRINOR_SMTP_* settings point at it.
    /// </summary>
    private static Process StartMailServer(AppRun run)
    {
        var certificateFile = Environment.GetEnvironmentVariable("SMTP_CERT_FILE");
        var keyFile = Environment.GetEnvironmentVariable("SMTP_KEY_FILE");

        var listener = new TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        var server = Process.Start("/usr/bin/python3", ["-m", "aiosmtpd", "-n", "-l", $"127.0.0.1:{port}", "--tlscert", certificateFile, "--tlskey", keyFile,
            "-c", "aiosmtpd.handlers.Mailbox", Path.Combine(run.Root, "mail")])!;
        Assert.True(SpinWait.SpinUntil(() =>
        {
            try { using var client = new TcpClient("127.0.0.1", port); return true; }
            catch (SocketException) { return false; }
        }, 20000));

        run.Settings["PRIRINOR_SMTP_FROM"] = "app@localhost";
        run.Settings["PRIRINOR_SMTP_TO"] = "support@localhost";
        run.Settings["PRIRINOR_SMTP_HOST"] = "localhost";
        run.Settings["PRIRINOR_SMTP_PORT"] = port.ToString();
        run.Settings["SSL_CERT_FILE"] = certificateFile;
        return server;
    }
}
