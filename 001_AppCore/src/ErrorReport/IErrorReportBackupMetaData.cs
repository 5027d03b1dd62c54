/*
 * Exports backup metadata into a temp path for an error report.
 */
namespace App.Core.ErrorReport
{
    public interface IErrorReportBackupMetaData
    {
        Task Export(string tempPath);
    }
}
