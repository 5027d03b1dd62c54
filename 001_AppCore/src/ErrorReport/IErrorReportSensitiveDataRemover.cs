namespace App.Core.ErrorReport
{
    /// <summary>
    /// Runs on the temporary folder before it is zipped.
    /// </summary>
    public interface IErrorReportSensitiveDataRemover
    {
        /// <summary>
        /// This will delete files that could potentially contain sentitive data, such as logs, pictures, or IP addresses
        /// </summary>
        void RemoveSensitiveData(string tempPath);
    }
}
