/*
 * Creates the error report zip from a folder on a thread-pool thread, either in a chosen
 * destination or in the source folder's parent. The file name combines the logged-in account, or
 * the machine name when nobody is logged in, with the current local time.
 */
using Common.Adapter;
using Common.Adapter.ZipFile;
using Common.UserManagement;
using System;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace App.Core.ErrorReport
{
    public class ErrorReportZipCreator : IErrorReportZipCreator
    {
        private readonly IZipFile _zipFile;
        private readonly IUserCache _userCache;
        private readonly IEnvironment _environment;
        private readonly IDateTimeFactory _dateTimeFactory;
        private readonly IDirectory _directory;

        public ErrorReportZipCreator(
            IZipFile zipFile,
            IUserCache userCache,
            IEnvironment environment,
            IDateTimeFactory dateTimeFactory,
            IDirectory directory)
        {
            _zipFile = zipFile;
            _userCache = userCache;
            _environment = environment;
            _dateTimeFactory = dateTimeFactory;
            _directory = directory;
        }

        public async Task<string> CreateZipAsync(string sourceDirectory)
        {
            return await Task.Run(() => CreateZip(sourceDirectory));
        }

        public async Task<string> CreateZipAsync(string sourceDirectory, string destinationDirectory)
        {
            return await Task.Run(() => CreateZip(sourceDirectory, destinationDirectory));
        }

        private string CreateZip(string sourceDirectory, string destinationDirectory)
        {
            // The stamp reads day-month-year_hour-minute-second on a 24-hour clock. The quoted
            // separators keep the dashes and underscore literal whatever the current culture.
            var date = _dateTimeFactory.Now.ToString("dd'-'MM'-'yyyy'_'HH'-'mm'-'ss");
            string destinationFile;
            var accountId = GetAccountId();
            // With no logged-in user the name is NoLogin(<machine name>)_<stamp>.zip; otherwise it
            // is <account>_<stamp>.zip.
            if (accountId == null)
            {
                var computerName = _environment.MachineName;
                destinationFile = Path.Combine(destinationDirectory, $"NoLogin({computerName})_{date}.zip");
            }
            else
            {
                destinationFile = Path.Combine(destinationDirectory, accountId + "_" + date + ".zip");
            }

            try
            {
                // Fastest compression favors speed over archive size.
                _zipFile.CreateFromDirectory(sourceDirectory, destinationFile, CompressionLevel.Fastest, false);
            }
            catch (Exception exception)
            {
                // Any failure is wrapped in ErrorReportZipCreationFailedException, with the
                // original exception kept as the inner exception.
                throw new ErrorReportZipCreationFailedException("Could not create zip. See inner exception for details.", exception);
            }

            return destinationFile;
        }

        private string CreateZip(string sourceDirectory)
        {
            // The zip is placed in the source folder's parent, so it is not written into the
            // folder being zipped.
            var parentDirectory = _directory.GetParent(sourceDirectory).FullName;
            return CreateZip(sourceDirectory, parentDirectory);
        }

        private string? GetAccountId()
        {
            return _userCache.GetCurrentUser()?.Account;
        }
    }
}
