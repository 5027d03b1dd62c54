namespace Updater.App.ErrorMessages
{
    public interface IErrorMessagePresenter
    {
        /// <summary>
        /// Handle button click event and start cross-platform language specific website
        ///     URL navigation
        /// </summary>
        /// <param name="errorMessageView">Error message view containing relevant controls
        ///     and their content</param>
        void OnFAQButtonClicked(IErrorMessageView errorMessageView);
        /// <summary>
        /// Handle OK button click event to close window
        /// </summary>
        /// <param name="errorMessageView">Error message view containing relevant controls
        ///     and their content</param>
        void OnOKButtonClicked(IErrorMessageView errorMessageView);
    }
}
