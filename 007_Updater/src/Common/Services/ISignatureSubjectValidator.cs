namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for signature subject validation related methods.
    /// </summary>
    public interface ISignatureSubjectValidator
    {
        /// <summary>
        /// Validates the provided signature subject.
        /// </summary>
        /// <param name="subject">The signature subject to be validated.</param>
        /// <returns><c>true</c> if the provided subject is valid, <c>false</c> otherwise.</returns>
        bool Validate(string subject);
    }
}
