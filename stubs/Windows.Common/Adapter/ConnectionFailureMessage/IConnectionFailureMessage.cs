// Stands in for the Windows.Common adapter interface IConnectionFailureMessage (the Windows desktop adapters are not here).
namespace Windows.Common.Adapter.ConnectionFailureMessage;

/// <summary>
/// Tells the user that the connection to the sync engine broke.
/// </summary>
public interface IConnectionFailureMessage
{
    void ShowMessage(string caption, string text);
}
