/*
 * One flag: whether the error report can be sent by mail.
 */
using Hub.Common.MessageData;

namespace Hub.Common.MessageData.ErrorReport
{
    public class ErrorReportSizeData : IHubMessageData
    {
        public bool CanBeSendPerMail { get; set; }
    }
}
