namespace Updater.App.Enumerations
{
    /// <summary>
    /// The updater command line arguments
    /// </summary>
    public enum UpdaterArguments
    {
        /// <summary>
        /// Argument that indicates that the updater should show no dialogs 
        /// </summary>
        Silent = 1,
        /// <summary>
        /// Argument that carries the language the updater should use.
        /// </summary>
        Language = 2
    }
}
