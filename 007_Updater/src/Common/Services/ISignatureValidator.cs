namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for signature related methods.
    /// </summary>
    public interface ISignatureValidator
    {
        /// <summary>
        /// Validates the signature subject of the provided file.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns><c>true</c> if the subject is valid, <c>false</c> otherwise.</returns>
        bool Validate(string path);
    }
}
