/*
 * The two ways to export an error report; ExportErrorReportData carries the name.
 */
namespace Hub.Common.MessageData.ErrorReport
{
    public enum ExportDecision
    {
        SendPerMail,
        SaveLocally
    }
}
