/*
 * Supplies the single steps that turn an alias into a drive name of letters, digits and hyphens
 * that starts with a letter and is at most 24 characters long.
 */
using System;
using System.Text.RegularExpressions;

namespace Common.WebDav.WNetAliasSanitizer
{
    public class SanitizingRules : ISanitizingRules
    {
        public const string ValidCharsRegex = "[A-Za-z0-9\\-]";
        public const string ValidCharsForFirstLetterRegex = "[A-Za-z]";

        /// <summary>
        /// Inserting ^ after the opening bracket gives [^A-Za-z0-9\-], the set of every other
        /// character.
        /// </summary>
        private static string InvalidCharsRegex => NegateRegex(ValidCharsRegex);
        private const int TotalMaxLength = 24;
        private const int HashSuffixLength = 9;

        public string ReplaceInvalidChars(string name)
        {
            return Regex.Replace(name, InvalidCharsRegex, "-");
        }

        public string EnsureFirstIsAnAlphaChar(string name)
        {
            // Reads name[0], so the name must not be empty. For example, 9lives becomes A-9lives.
            if (Regex.IsMatch($"{name[0]}", ValidCharsForFirstLetterRegex))
            {
                return name;
            }

            return "A-" + name;
        }

        public string EnsureDoesNotEndWithMinus(string name)
        {
            if (name[name.Length - 1] == '-')
            {
                // Drops only one trailing hyphen, so a name ending in two keeps one.
                return name.Substring(0, name.Length - 1);
            }

            return name;
        }

        public bool IsSingleCharacterName(string name)
        {
            return name.Length == 1;
        }

        public string EnsureMaxLength(string originalAliasName, string currentSanitizedName)
        {
            // An unchanged name of up to 24 characters keeps its full length. Any other name is
            // cut to 15 characters, leaving room for a hyphen and eight hash characters to make
            // 24.
            int maxLength = (originalAliasName == currentSanitizedName && currentSanitizedName.Length <= TotalMaxLength) ? TotalMaxLength : TotalMaxLength - HashSuffixLength;
            var newLength = Math.Min(currentSanitizedName.Length, maxLength);
            return currentSanitizedName.Substring(0, newLength);
        }

        private static string NegateRegex(string regex)
        {
            return regex.Insert(1, "^");
        }
    }
}
