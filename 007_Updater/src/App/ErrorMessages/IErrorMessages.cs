using Updater.Common.Services;

namespace Updater.App.ErrorMessages
{
    /// <summary>
    /// Interface defining presentation of backend error messages, caused by invalid updates,
    ///     fatal errors or failed or timed out user account control messages.
    /// </summary>
    public interface IErrorMessages
    {
        /// <summary>
        /// Method to display the Update failure message text and the FAQ and OK buttons
        /// </summary>
        void DisplayMandatoryUpdateFailureMessage();
    }     
}
