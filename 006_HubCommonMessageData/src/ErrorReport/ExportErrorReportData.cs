using Hub.Common.MessageData;

namespace Hub.Common.MessageData.ErrorReport
{
    /// <summary>
    /// How the user wants the error report: an ExportDecision name.
    /// </summary>
    public class ExportErrorReportData : IHubMessageData
    {
        public string UserExportDecision { get; set; }
        public string Path { get; set; }
    }
}
