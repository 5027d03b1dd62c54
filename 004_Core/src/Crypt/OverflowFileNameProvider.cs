/*
 * Derives an overflow file's name from a member name by replacing its trailing extension with
 * ".n".
 */
using Common.DB.Models.BaseModels;
using Core.Utils;

namespace Core.Crypt;

public class OverflowFileNameProvider : IOverflowFileNameProvider
{
    private const string OverflowFileExtension = ".0.d";
    private const string OverflowFileEndingExtension = ".n";

    public string GetOverflowFileName(BaseMember member)
    {
        var memberNameAndFileTypeExtension = member.SelectRelevantName();
        // This cuts the last four characters, the length of ".0.d", without checking what they
        // are, e.g. "abc.0.d" becomes "abc" and then "abc.n". Names shorter than four characters
        // throw.
        var withoutExtension = memberNameAndFileTypeExtension.Substring(0, memberNameAndFileTypeExtension.Length - OverflowFileExtension.Length);
        return withoutExtension + OverflowFileEndingExtension;
    }
}
