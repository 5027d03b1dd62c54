namespace Updater.App.Presenters
{
    /// <summary>
    /// Provides an interface for prenotification presenter.
    /// </summary>
    public interface IUpdatePrenotificationPresenter
    {
        /// <summary>
        /// Setup view.
        /// </summary>
        void InitView();
        /// <summary>
        /// Display prenotification dialog.
        /// </summary>
        void DisplayNotification();
        /// <summary>
        /// Callback for user accepts update prenotification dialog.
        /// </summary>
        void UserAccepts();
        /// <summary>
        /// Callback for user rejects update prenotificaiton dialog (e.g. X-Button)
        /// </summary>
        void UserRejects();
        /// <summary>
        /// Updates silent updates checkbox handling.
        /// </summary>
        /// <param name="_checked"></param>
        void SilentUpdatesChanged(bool _checked);
        /// <summary>
        /// Initial silent update checkbox checked value.
        /// </summary>
        /// <returns></returns>
        bool InitialSilentUpdatesCheckedValue();
        /// <summary>
        /// Returns the html shown in the prenotification's web container.
        /// </summary>
        string WebContainerHtml();
    }
}
