using System.Collections.Generic;
using System.Linq;
using Common;
using System.Web;
using System.Text;

namespace Core.API
{
    /// <summary>
    /// Class with useful methods for FenbeNix API.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Builds parameters for POST method from GET parameters.
        /// </summary>
        public static string BuildPostArgs(IEnumerable<KeyValuePair<string, string>> parameters, bool alreadyUrlEncoded = false)
        {
            // Counts the pairs so the first one is written without a leading "&".
            int i = 0;
            // Joins the pairs as "k=v&k=v"; for example [("id","a b"),("ttl","60")] becomes
            // "id=a+b&ttl=60". Empty input yields an empty string.
            return parameters.Select(p =>
            {
                // Skip encoding only when the caller has already encoded the pairs, otherwise they
                // would be encoded twice.
                var key = alreadyUrlEncoded ? p.Key : HttpUtility.UrlEncode(p.Key);
                var value = alreadyUrlEncoded ? p.Value : HttpUtility.UrlEncode(p.Value);
                return $"{key}={value}";
            })
                .Aggregate(new StringBuilder(), (sb, o) => i++ == 0 ? sb.Append(o) : sb.AppendFormat("{0}{1}", "&", o))
                .ToString();
        }

        /// <summary>
        /// Retrieves the filename from full path.
        /// </summary>
        /// <param name="filePath">The full path to the file.</param>
        /// <returns><c>string</c> - filename from full path.</returns>
        /// <example>
        /// For path '/users/john_doe/documents/docs/yearly_expenses.pdf'
        /// this method returns 'yearly_expenses.pdf'.
        /// </example>
        public static string GetFileName(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return string.Empty;
            }

            // Only '/' is treated as a separator, so backslash paths are returned unchanged.
            int lastPathSeparatorIndex = filePath.LastIndexOf('/');

            if (lastPathSeparatorIndex == -1)
            {
                return filePath;
            }

            // Substring keeps the leading '/', and Replace then removes it. A path ending in '/'
            // yields an empty string.
            return filePath.Substring(lastPathSeparatorIndex).Replace("/", "");
        }
    }
}
