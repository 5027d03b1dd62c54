using Common.Adapter;

namespace Sync.Services
{
    public class LocalPathNormalizer : ILocalPathNormalizer
    {
        private readonly IPath _path;

        public LocalPathNormalizer(IPath path)
        {
            _path = path;
        }

        /// <summary>
        /// Null, empty or whitespace input yields an empty string; otherwise leading and trailing
        /// separators are stripped, so "\a\b\" becomes "a\b".
        /// </summary>
        public string Normalize(string localPath)
        {
            if (string.IsNullOrWhiteSpace(localPath))
            {
                return string.Empty;
            }

            return localPath.Trim(_path.DirectorySeparatorChar);
        }
    }
}
