namespace App.Core.ErrorReport
{
    /// <summary>
    /// The single-argument overload decides where the zip file goes.
    /// </summary>
    public interface IErrorReportZipCreator
    {
        /// <summary>
        /// Generates a zip file and returns the file path
        /// </summary>
        Task<string> CreateZipAsync(string sourceDirectory);

        /// <summary>
        /// Generates a zip path in the destinationDirectory
        /// </summary>
        Task<string> CreateZipAsync(string sourceDirectory, string destinationDirectory);
    }
}
