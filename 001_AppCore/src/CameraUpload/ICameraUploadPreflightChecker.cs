namespace App.Core.CameraUpload
{
    /// <summary>
    /// This class decides whether the camera upload process should start.
    ///
    /// Check to all user, and FenbeNix folder settings.
    ///
    /// - user needs to be logged in
    /// - autoplay should have the start parameter
    /// - local camera upload folder must exist first synced in FenbeNix web
    /// </summary>
    public interface ICameraUploadPreflightChecker
    {
        /// <summary>
        /// This method checks whether the logged-in session is active in the client.
        /// </summary>
        bool UserIsLoggedIn();

        /// <summary>
        /// This method checks whether the camera upload process was started from an autoplay-event parameter.
        /// Here we need to stay in the current process to make the state management feel proper for the users. They see
        /// a running process UI, that can behave differently, based on whether the process was started from the UI, or
        /// from the autoplay event in the background.
        /// </summary>
        bool IsAutoplayRequested(string[] applicationArgs);

        /// <summary>
        /// This method checks whether there is a local camera upload folder. This means that all the settings around such
        /// folder are all good.
        /// </summary>
        bool CameraUploadFolderExistsLocally();
    }
}
