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
        /// separators are stripped, so "\a\b\" becomes "a\b". Off Windows a full path starts with
        /// the separator, so there only trailing ones are stripped.
        /// </summary>
        public string Normalize(string localPath)
        {
            if (string.IsNullOrWhiteSpace(localPath))
            {
                return string.Empty;
            }

            return OperatingSystem.IsWindows() ? localPath.Trim(_path.DirectorySeparatorChar) : localPath.TrimEnd(_path.DirectorySeparatorChar);
        }
    }
}
