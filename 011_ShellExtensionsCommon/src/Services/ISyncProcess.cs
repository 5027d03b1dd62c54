namespace ShellExtensions.Common.Services
{
    /// <summary>
    /// Lets callers skip calls to the app when it is not running.
    /// </summary>
    public interface ISyncProcess
    {
        string ProcessName { get; }

        /// <summary>
        /// Promriefen das das ShellExtension Interjet-Sync lauft
        /// </summary>
        /// <returns>
        ///true wird zurückgegeben, wenn der Prozess gestartet wurde
        ///false wird zurückgegeben, wenn der Prozess nicht gestartet wurde 
        /// </returns>
        bool IsRunning();
    }
}
