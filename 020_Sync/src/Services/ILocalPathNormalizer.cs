namespace Sync.Services
{
    // ReSharper disable once InconsistentNaming
    public interface ILocalPathNormalizer
    {
        /// <summary>
        /// Returns the local path in normalized form.
        /// </summary>
        public string Normalize(string localPath);
    }
}
