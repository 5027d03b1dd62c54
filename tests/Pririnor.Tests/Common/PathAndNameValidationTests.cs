/*
 * Checks the path length limits for files and directories and how WNet aliases are turned into
 * drive names.
 */
using Common.Adapter.PathTooLongValidator;
using Common.WebDav.WNetAliasSanitizer;
using Xunit;

namespace Pririnor.Tests.Common;

public class PathAndNameValidationTests
{
    [Fact]
    public void Path_length_limits_are_exclusive_and_the_file_limit_needs_an_existing_file()
    {
        var validator = new PathTooLongValidator();
        validator.ValidateFilePathLength(new string('a', 259));
        // A file path may have at most 259 characters, so 260 throws.
        Assert.Throws<PathTooLongException>(() => validator.ValidateFilePathLength(new string('a', 260)));
        validator.ValidateDirPathLength(new string('a', 247));
        // A directory path may have at most 247 characters, so 248 throws.
        Assert.Throws<PathTooLongException>(() => validator.ValidateDirPathLength(new string('a', 248)));
        // Null passes without an exception.
        validator.ValidatePathLength(null);

        var dir = Directory.CreateTempSubdirectory("pathlen").FullName;
        try
        {
            // Path.Combine adds one separator, so the path is exactly 250 characters: below the
            // file limit but above the directory limit. It throws while the file is missing and
            // passes once the file exists.
            var file = Path.Combine(dir, new string('f', 250 - dir.Length - 1));
            Assert.Throws<PathTooLongException>(() => validator.ValidatePathLength(file));
            File.WriteAllText(file, "x");
            validator.ValidatePathLength(file);
        }
        finally
        {
            // Deletes the temporary folder even when an assertion fails.
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void Aliases_become_drive_names_with_a_hash_whenever_they_had_to_change()
    {
        var hash = new WNetAliasHash();
        var sanitizer = new WNetAliasSanitizer(hash, new SanitizingRules());

        // An alias that needs no change is returned as it is, with no hash.
        Assert.Equal("Team-Drive", sanitizer.SanitizeAlias("Team-Drive"));
        // The dot becomes '-', and the hash of the original alias is appended.
        Assert.Equal("a-b-" + hash.ComputeHash("a.b"), sanitizer.SanitizeAlias("a.b"));
        // "a.b" and "a_b" become the same name before the hash, so only the hash of the original
        // keeps them apart.
        Assert.NotEqual(sanitizer.SanitizeAlias("a.b"), sanitizer.SanitizeAlias("a_b"));
        // A leading digit gets "A-" in front of it, and the hash is appended right after the
        // trailing '-'.
        Assert.Equal("A-1x-" + hash.ComputeHash("1x-"), sanitizer.SanitizeAlias("1x-"));
        Assert.Equal("q-" + hash.ComputeHash("q"), sanitizer.SanitizeAlias("q"));
        // 24 characters is the longest alias that stays unchanged.
        Assert.Equal("abcdefghijklmnopqrstuvwx", sanitizer.SanitizeAlias("abcdefghijklmnopqrstuvwx"));
        // A 25-character alias keeps 15 characters, then '-' and the 8-character hash, which gives
        // 24 in total.
        Assert.Equal("abcdefghijklmno-" + hash.ComputeHash("abcdefghijklmnopqrstuvwxy"), sanitizer.SanitizeAlias("abcdefghijklmnopqrstuvwxy"));
        // The hash is always 8 lowercase hexadecimal characters.
        Assert.Matches("^[0-9a-f]{8}$", hash.ComputeHash("a.b"));
    }
}
