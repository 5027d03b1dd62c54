/*
 * Classification helpers for synced members. Container detection uses the encrypted name for local
 * members and the plain name otherwise. Key and overflow checks use the plain name. The root is a
 * member without a parent, and "users" is matched by exact name.
 */
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.Utils;

namespace Core.Utils;

public static class ReadonlyBaseMemberExtensions
{
    public static bool IsContainer(this IReadonlyBaseMember baseMember) =>
        baseMember.SelectRelevantName() is { } baseMemberName && baseMemberName.IsContainerName();

    public static bool IsAnyCryptKey(this IReadonlyBaseMember baseMember) => 
        baseMember.Name is {} baseMemberName && baseMemberName.IsKeyFileName();

    public static bool IsAnyOverflowFile(this IReadonlyBaseMember baseMember) =>
        baseMember.Name is { } baseMemberName && baseMemberName.IsOverflowFileName();
    
    /// <summary>
    /// For a LocalMember the result is always EncryptedName, even when that is null, so such a
    /// member is then never seen as a container.
    /// </summary>
    public static string SelectRelevantName(this IReadonlyBaseMember baseMember)
    {
        var name = baseMember.Name;

        if (baseMember is LocalMember localMember)
        {
            name = localMember.EncryptedName;
        }
        
        return name;
    }

    /// <summary>
    /// Only folders qualify. A file named "users", or a file without a parent, returns false.
    /// </summary>
    public static bool IsExceptionalFolder(this IReadonlyBaseMember member) => 
        member.IsFolder && (member.IsRootFolder() || member.IsUsersFolder());

    public static bool IsRootFolder(this IReadonlyBaseMember member) => !member.HasParent;

    /// <summary>
    /// Case-sensitive, exact match.
    /// </summary>
    public static bool IsUsersFolder(this IReadonlyBaseMember member) => member.Name == "users";

    public static long UnixMtime(this IReadonlyBaseMember member) => member.ModificationTime.ToUnixTimestamp();
}
