namespace App.Core.App;

/// <summary>
/// What the app runs while it is the single running instance: Start brings it up, Stop takes down
/// what Start brought up.
/// </summary>
public interface ISyncClientAppSession
{
    void Start(string[] args);

    void Stop();
}
