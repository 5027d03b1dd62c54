using System.Diagnostics;
using System.IO;
using Moq;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services;
using Xunit;

namespace Updater.Tests
{
    public class SignatureTests
    {
        /// <summary>
        /// Signs an update config with the service's own signing code and a certificate made here
        /// for the test (self-signed, so no machine trusts it).
        /// </summary>
        private static string SignedConfig(string dir)
        {
            Run(dir, "req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj \"/CN=PRIRINOR SE\"");
            Run(dir, "pkcs12 -export -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1 -inkey key.pem -in cert.pem -out cert.pfx -passout pass:pw");
            var path = Path.Combine(dir, "updateConfig.xml");
            File.WriteAllText(path, "<UpdateConfig><UpdateConfigPayload><Version>2.0.0.0</Version><Hash>aa</Hash></UpdateConfigPayload></UpdateConfig>");
            Handler(true).SignXmlFile(path, Path.Combine(dir, "cert.pfx"), "pw");
            return File.ReadAllText(path);
        }

        private static void Run(string dir, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { WorkingDirectory = dir, UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        private static SignatureHandler Handler(bool? chainBuilds)
        {
            IX509ChainFactory chainFactory = new X509ChainFactory();
            if (chainBuilds.HasValue)
            {
                var chain = new Mock<IX509ChainAdapter>();
                chain.Setup(c => c.Build(It.IsAny<System.Security.Cryptography.X509Certificates.X509Certificate2>())).Returns(chainBuilds.Value);
                chainFactory = Mock.Of<IX509ChainFactory>(f => f.New() == chain.Object);
            }

            return new SignatureHandler(new SignatureSubjectValidator(new PririnorUpdaterSettings()), chainFactory, Mock.Of<ILogger>());
        }

        [Fact]
        public void AChangedConfigAndAnUntrustedCertificateAreRefused()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                var xml = SignedConfig(dir);

                // With a chain that builds, only the signature decides.
                Assert.True(Handler(true).VerifyXmlString(xml));
                Assert.False(Handler(true).VerifyXmlString(xml.Replace("2.0.0.0", "2.0.0.1")));
                // The machine's own chain check refuses the self-signed certificate.
                Assert.False(Handler(null).VerifyXmlString(xml));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
