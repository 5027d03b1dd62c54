/*
 * Supplies the fatal-error message text and caption from the app's resources; both values are read
 * once, when the object is created.
 */
using App.Core.App;
using Pririnor.App.Resources;


namespace Pririnor.App
{
  public class PririnorSyncClientAppConfig : ISyncClientAppConfig
  {
    public string AppFatalErrorText { get; } = AppResources.AppFatalError_Text;

    public string AppFatalErrorCaption { get; } = AppResources.AppFatalError_Title;
  }
}
