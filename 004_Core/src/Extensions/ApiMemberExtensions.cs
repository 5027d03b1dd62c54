/*
 * Classifies an ApiMember as a crypt member, folder or file from its path and file flag; a null
 * path never counts as crypt.
 */
using Common.DB.Models;
using Core.Utils;

namespace Core.Extensions;

public static class ApiMemberExtensions
{
    public static bool IsCryptMember(this ApiMember apiMember)
    {
        return apiMember.Path is not null && apiMember.Path.IsCryptPath();
    }

    public static bool IsCryptFolder(this ApiMember apiMember) 
    {
        // Members that IsContainer reports true for are excluded, so a non-file container is
        // neither a crypt folder nor a crypt file.
        return !apiMember.IsFile && apiMember.IsCryptMember() && !ReadonlyBaseMemberExtensions.IsContainer(apiMember);
    }

    public static bool IsCryptFile(this ApiMember apiMember) {
        return apiMember.IsFile && apiMember.IsCryptMember();
    }
}
