/*
 * Checks byte-size formatting under the invariant culture, then text, list, version and string
 * helpers from the common extensions.
 */
using System.Globalization;
using Common.Converters;
using Common.Extensions;
using Xunit;

namespace Pririnor.Tests.Common;

public class ConvertersAndExtensionsTests
{
    [Fact]
    public void Byte_sizes_use_binary_units_and_truncate_instead_of_rounding()
    {
        var previous = CultureInfo.CurrentCulture;
        // Under the invariant culture the decimal separator is '.', and finally restores the
        // previous culture for the other tests.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        try
        {
            IByteConverter converter = new ByteConverter();
            Assert.Equal("1023 B", converter.GetShortFormattedStringFromBytes(1023));
            // Sizes below 1024 stay in bytes, and negative values too.
            Assert.Equal("-5 B", converter.GetShortFormattedStringFromBytes(-5));
            // 1535 / 1024 = 1.499, which gives 1.4, not 1.5, because the value is truncated.
            Assert.Equal("1.4 KB", converter.GetShortFormattedStringFromBytes(1535));
            // 2 MiB − 1 byte is 1.99999 MiB, which truncates to 1.9.
            Assert.Equal("1.9 MB", converter.GetFormattedStringFromBytes(2 * 1024 * 1024 - 1));
            // The second argument asks for two decimals: 1.99999 GiB truncates to 1.99.
            Assert.Equal("1.99 GB", converter.GetFormattedStringFromBytes(2L * 1024 * 1024 * 1024 - 1, 2));
            // 3 << 40 bytes is exactly 3 TiB, and the decimal is kept even when it is zero.
            Assert.Equal("3.0 TB", converter.GetShortFormattedStringFromBytes(3L << 40));
            Assert.Equal(1L << 30, converter.OneGB);
        }
        finally
        {
            CultureInfo.CurrentCulture = previous;
        }
    }

    [Fact]
    public void Extensions_cut_text_chunk_lists_and_bound_migrations_inclusively()
    {
        // The cut length includes the three dots: 2 letters + "..." = 5.
        Assert.Equal("ab...", "abcdefgh".Ellipsis(5));
        // With a length of 3 the text is cut without any dots.
        Assert.Equal("abc", "abcdefgh".Ellipsis(3));
        Assert.Equal("abc", "abc".Ellipsis(3));
        Assert.Throws<ArgumentException>(() => "abc".Ellipsis(-1));

        // Five items in chunks of two give 2, 2, 1, so the last chunk holds the rest.
        Assert.Equal(new[] { 2, 2, 1 }, new List<int> { 1, 2, 3, 4, 5 }.ToChunks(2).Select(c => c.Count));

        var last = new Version(2, 3, 0, 0);
        // A version equal to the last one still counts as to be migrated, so the upper bound is
        // inclusive.
        Assert.True(new Version(2, 3, 0, 0).IsToBeMigrated(last));
        Assert.False(new Version(1, 0).IsToBeMigrated(new Version(1, 0, 0, 0), last));
        Assert.False(new Version(2, 3, 0, 1).IsToBeMigrated(last));
        // A null version returns false and does not throw.
        Assert.False(((Version)null).IsToBeMigrated(last));

        // The non-ASCII letters ü and ß survive the trip to bytes and back.
        Assert.Equal("grüße", "grüße".GetBytes().GetString());
        Assert.Equal("secret", "secret".ToSecureString().ToPlain());
    }
}
