namespace App.Core.App;

/// <summary>
/// The product's texts for the dialog that reports an error the app cannot go on from.
/// </summary>
public interface ISyncClientAppConfig
{
    string AppFatalErrorText { get; }

    string AppFatalErrorCaption { get; }
}
