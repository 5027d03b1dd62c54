namespace Updater.App.Services
{
    /// <summary>
    /// Represents the interface of a custom resource manager.
    /// </summary>
    public interface ICustomResourceManager
    {
        /// <summary>
        /// Gets a value from a resource by key.
        /// </summary>
        /// <param name="key">The resource key.</param>
        /// <returns>The early content value.</returns>
        string GetValue(string key);
    }
}
