using Common.Debugging;
using App.Core.Services;
using Common.Logging;


namespace FenbeNix.App.Services.LocalizationService
{
  /// <summary>
  /// Formats localized resource strings without letting a faulty format string stop the app.
  /// </summary>
  public class LocalizedMessageService : ILocalizedMessageService
  {
    private readonly ILogger _logger;

    public LocalizedMessageService(ILogger logger)
    {
      _logger = logger;
    }

    /// <summary>
    /// This method prevents the app from crashing in case of a wrong formatting of a string
    /// </summary>
    public string StringFormatSafely(string stringBeingFormatted, params object[] parameters)
    {
      try
      {
        // Null, empty or whitespace-only format strings give an empty string and are never passed
        // to string.Format.
        return string.IsNullOrWhiteSpace(stringBeingFormatted) ? string.Empty : string.Format(stringBeingFormatted, parameters);
      }
      catch (System.Exception)
      {
        // A placeholder index beyond the given parameters, or broken braces, ends up here; the
        // caller gets an empty string.
        _logger.Error("A resource that is to be formatted could not be formatted correctly. The resource string is: {0}", stringBeingFormatted);
        Debugging.BreakIfIsAttached();
        return string.Empty;
      }
    }
  }
}
