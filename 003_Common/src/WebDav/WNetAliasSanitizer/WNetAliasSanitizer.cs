/*
 * Turns a user alias into a name fit for a WebDAV drive by running the sanitizing steps in a fixed
 * order: replace invalid characters, force a leading letter, drop a trailing hyphen, then limit
 * the length. If the result differs from the input or is a single character, a hyphen and the
 * first eight hex digits of the alias's SHA-256 hash are appended. Otherwise the alias comes back
 * as given.
 */
namespace Common.WebDav.WNetAliasSanitizer
{
    public class WNetAliasSanitizer : IWNetAliasSanitizer
    {
        private readonly IWNetAliasHash _wNetAliasHash;
        private readonly ISanitizingRules _sanitizingRules;

        public WNetAliasSanitizer(IWNetAliasHash wNetAliasHash, ISanitizingRules sanitizingRules)
        {
            _wNetAliasHash = wNetAliasHash;
            _sanitizingRules = sanitizingRules;
        }

        public string SanitizeAlias(string alias)
        {
            string sanitizedAlias = GetSanitizedAlias(alias);
            
            if (HasBeenSanitized(alias, sanitizedAlias) || NeedsHashSuffix(sanitizedAlias))
            {
                // The hash is taken from the original alias. Two aliases that sanitize to the same
                // text, such as my_share and my.share, therefore normally get different suffixes.
                return AppendHashSuffix(alias, sanitizedAlias);
            }

            return alias;
        }

        private string GetSanitizedAlias(string alias)
        {
            string currentAlias = alias;
            currentAlias = _sanitizingRules.ReplaceInvalidChars(currentAlias);
            currentAlias = _sanitizingRules.EnsureFirstIsAnAlphaChar(currentAlias);
            currentAlias = _sanitizingRules.EnsureDoesNotEndWithMinus(currentAlias);
            currentAlias = _sanitizingRules.EnsureMaxLength(alias, currentAlias);
            return currentAlias;
        }

        private static bool HasBeenSanitized(string alias, string sanitizedAlias)
        {
            return alias != sanitizedAlias;
        }

        private bool NeedsHashSuffix(string sanitizedAlias)
        {
            return _sanitizingRules.IsSingleCharacterName(sanitizedAlias);
        }

        private string AppendHashSuffix(string alias, string sanitizedAlias)
        {
            string hashSuffix = _wNetAliasHash.ComputeHash(alias);
            return $"{sanitizedAlias}-{hashSuffix}";
        }
    }
}
