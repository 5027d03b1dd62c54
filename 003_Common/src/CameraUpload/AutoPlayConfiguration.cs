namespace Common.CameraUpload
{
    /// <summary>
    /// What the AutoPlay handlers are registered with: the app, the executable they start and the
    /// text AutoPlay shows for them.
    /// </summary>
    public class AutoPlayConfiguration
    {
        public AutoPlayConfiguration(string appName, string appFilePath, string handlerText)
        {
            AppName = appName;
            AppFilePath = appFilePath;
            HandlerText = handlerText;
        }

        public string AppName { get; }
        public string AppFilePath { get; }
        public string HandlerText { get; }
    }
}
