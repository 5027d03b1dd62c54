/*
 * Covers the maintenance service's update path: a full update job resolved from the real
 * container, the mapping of setup exit codes, and the batch file that replaces the service
 * executable. The update job reads its channel from the process-wide PRIRINOR_UPDATE_URL, which
 * the test sets and then clears. Each test works in its own temporary folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Autofac;
using Moq;
using Pririnor.Updater.MaintenanceService.Infrastructure;
using Updater.Common.Adapter;
using Updater.Common.Logging;
using Updater.Common.Services;
using Updater.Core.MaintenanceService.Adapter;
using Updater.Core.MaintenanceService.Constants;
using Updater.Core.MaintenanceService.Services;
using Xunit;

namespace Updater.Tests
{
    public class MaintenanceServiceTests : IDisposable
    {
        /// <summary>
        /// A random temporary subfolder for each test, created in the constructor and deleted with
        /// its contents in Dispose.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public MaintenanceServiceTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// The defaults describe a process that has exited with code 0 and has no main module path.
        /// </summary>
        private static Mock<IProcess> Process(string mainModule = null, bool hasExited = true, int exitCode = 0)
        {
            var process = new Mock<IProcess>();
            process.Setup(p => p.MainModuleFileName()).Returns(mainModule);
            process.Setup(p => p.HasExited).Returns(hasExited);
            process.Setup(p => p.ExitCode).Returns(exitCode);
            return process;
        }

        [Fact]
        public void TheUpdateJobRefusesAnUnsignedSetupFromTheChannelAndRemovesItsDownload()
        {
            var channel = Directory.CreateDirectory(Path.Combine(_dir, "channel")).FullName;
            File.WriteAllText(Path.Combine(channel, "pririnor_fenbenix.exe"), "not a signed setup");
            var temp = Path.Combine(_dir, "tmp");
            // A file URI for the channel folder with a trailing slash, so that file names resolve
            // inside the folder.
            Environment.SetEnvironmentVariable("PRIRINOR_UPDATE_URL", new Uri(channel + "/").AbsoluteUri);
            try
            {
                // The child scope overrides the temp folder provider, so the download goes under
                // _dir/tmp and can be checked afterwards.
                using (var container = IoCConfig.BuildContainer())
                using (var scope = container.BeginLifetimeScope(b => b.RegisterInstance(Mock.Of<ITempFolderPathProvider>(p => p.GetTempFolderPath() == temp))))
                {
                    // The text file carries no signature, so the job stops with InvalidSignature.
                    Assert.Equal(UpdaterStatusCode.InvalidSignature, scope.Resolve<IUpdateController>().ExecuteUpdate());
                }
            }
            finally
            {
                // Cleared in finally so that a failed assertion doesn't leave the URL set for
                // other tests.
                Environment.SetEnvironmentVariable("PRIRINOR_UPDATE_URL", null);
            }

            // The download folder is removed even though the setup was refused.
            Assert.False(Directory.Exists(temp));
        }

        [Fact]
        public void TheSetupExitCodeMapsToSuccessOnlyForZeroAndRebootRequired()
        {
            // Each case gives whether the process exited, its exit code and the expected status;
            // any other code, such as 1603, gives SetupError, and a process that hasn't exited
            // gives SetupTimeout.
            foreach (var (hasExited, exitCode, expected) in new[]
                     {
                         (true, 0, UpdaterStatusCode.Success), (true, (int)MsiErrorCode.SuccessRebootRequired, UpdaterStatusCode.Success),
                         (true, 1603, UpdaterStatusCode.SetupError), (false, 0, UpdaterStatusCode.SetupTimeout)
                     })
            {
                var file = new Mock<IFile>();
                var processFactory = new Mock<IProcessFactory>();
                ProcessStartInfo started = null;
                processFactory.Setup(f => f.Start(It.IsAny<ProcessStartInfo>())).Callback<ProcessStartInfo>(i => started = i)
                    .Returns(Process(hasExited: hasExited, exitCode: exitCode).Object);

                // In every case the setup gets the automatic update type argument and its file is
                // deleted afterwards.
                Assert.Equal(expected, new SetupExecuter(file.Object, Mock.Of<ILogger>(), processFactory.Object).ExecuteSetup("/t/setup.exe"));
                Assert.Equal("/v\"UPDATE_TYPE=AUTO\"", started.Arguments);
                file.Verify(f => f.Delete("/t/setup.exe"));
            }
        }

        [Fact]
        public void TheSelfUpdateBatchFileStopsMovesStartsAndDeletesItself()
        {
            var processFactory = new Mock<IProcessFactory>();
            // The main module of the current process is the executable that the batch file
            // overwrites.
            processFactory.Setup(f => f.GetCurrentProcess()).Returns(Process(@"C:\Svc\ZenvaTia.exe").Object);
            ProcessStartInfo started = null;
            processFactory.Setup(f => f.Start(It.IsAny<ProcessStartInfo>())).Callback<ProcessStartInfo>(i => started = i);

            new BatchFileService(Mock.Of<ILogger>(), new Pririnor.Updater.MaintenanceService.Constants.MaintenanceServiceConstants(), new PathAdapter(),
                processFactory.Object, new StreamWriterFactory(), new UTF8EncodingFactory(), Mock.Of<ITempFolderPathProvider>(p => p.GetTempFolderPath() == _dir))
                .CreateAndExecuteBatchFile(@"C:\Svc\tmp\new.exe");

            // Exactly one batch file is written to the temporary folder.
            var batch = Directory.GetFiles(_dir, "*.bat").Single();
            // Switches to the UTF-8 code page, stops the service, overwrites the executable,
            // starts the service, and deletes the batch file last.
            Assert.Equal(new[]
            {
                "chcp 65001",
                "net stop \"PRIRINOR FenbeNix MaintenanceService\"",
                "move /Y \"C:\\Svc\\tmp\\new.exe\" \"C:\\Svc\\ZenvaTia.exe\"",
                "net start \"PRIRINOR FenbeNix MaintenanceService\"",
                "del \"" + batch + "\""
            }, File.ReadAllLines(batch));
            // The first byte is 'c', so no byte order mark comes before chcp.
            Assert.Equal((byte)'c', File.ReadAllBytes(batch)[0]);
            Assert.Equal("cmd.exe", started.FileName);
            // /U makes cmd write Unicode output, /C runs the file and exits, and @ keeps the
            // command from being echoed.
            Assert.Equal("/U /C @\"" + batch + "\"", started.Arguments);
        }
    }
}
