/*
 * Feature flag implementation that keeps the error report feature switched off.
 */
namespace App.Core.ErrorReport
{
    public class DefaultErrorReportFeatureFlag : IErrorReportFeatureFlag
    {
        public bool IsEnabled => false;
    }
}
