namespace Updater.Common.Services
{
    /// <summary>
    /// Provides an interface for file path related methods.
    /// </summary>
    public interface IPathUtils
    {
        /// <summary>
        /// Adds a suffix to a path.
        /// </summary>
        /// <param name="path">The original path.</param>
        /// <param name="suffix">The suffix to be added.</param>
        /// <returns>The extended path.</returns>
        string AddSuffix(string path, string suffix);
    }
}
