/*
 * Error report steps: preparing and clearing a temp path, collecting data, a size-limit check,
 * mailing, or saving locally.
 */
using Common.Infrastructure;

namespace App.Core.ErrorReport
{
    [NoIocRegistrationRequired(ExceptForFeature = Feature.ErrorReporting)]
    public interface IErrorReportController
    {
        bool DataIsWithinLimits { get; }
        Task CollectDataForBugReport();
        void PrepareTempPath();
        Task SendPerMail();
        Task SaveLocally(string dataPath);
        void ClearTempPath();
    }
}
