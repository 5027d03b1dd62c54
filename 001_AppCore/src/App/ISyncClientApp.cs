namespace App.Core.App;

/// <summary>
/// The app's start: Run returns when the app ends.
/// </summary>
public interface ISyncClientApp
{
    void Run(string[] args);
}
