/*
 * Tells whether error reporting is enabled.
 */
namespace App.Core.ErrorReport
{
    public interface IErrorReportFeatureFlag
    {
        bool IsEnabled { get; }
    }
}
