namespace Sync.Services;

/// <summary>
/// Returns the local Windows path with its letter case corrected.
/// </summary>
public interface INtfsLetterCaseCorrector
{
    /// <summary>
    /// This method expects a local windows path and corrects its letter case.
    /// </summary>
    string CorrectLetterCase(string localPath);
}
