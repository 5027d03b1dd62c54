namespace Updater.App.Services
{
    /// <summary>
    /// One custom resource entry, keyed by update type.
    /// </summary>
    public interface ICustomResource
    {
        /// <summary>
        /// Key of a current update type
        /// </summary>
        string Key { get; }
        /// <summary>
        /// Content page of a current update type
        /// </summary>
        string Value { get; }
    }
}
