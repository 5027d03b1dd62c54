/*
 * Answers crypt questions about file and folder members: whether a member is encrypted, whether
 * its name needs an overflow file, and which name to use locally and on the API. It dispatches on
 * the member's concrete type.
 */
using System;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Core.Utils;

namespace Core.Crypt;

public class CryptMemberAnalyzer : ICryptMemberAnalyzer
{
    private const int MaxApiMemberNameLength = 210;

    /// <summary>
    /// The name has a hard limit of 210 characters. Exactly 210 returns true, meaning an overflow
    /// is needed; fewer returns false, and more throws ArgumentException.
    /// </summary>
    public bool RequiresOverflow(IReadonlyBaseMember member)
    {
        var memberNameAndFileTypeExtension = member.SelectRelevantName();
        var length = memberNameAndFileTypeExtension.Length;
        if (length > MaxApiMemberNameLength)
        {
            throw new ArgumentException($"The encrypted file or folder name mustn't be longer than {MaxApiMemberNameLength}, but was {length}: '{memberNameAndFileTypeExtension}'");
        }

        return length == MaxApiMemberNameLength;
    }

    public bool IsCryptMember(IReadonlyBaseMember baseMember)
    {
        // The case order decides the match: a local member uses its IsCrypt flag, an ApiMember its
        // path, and a CloudMember its name. Any other member, including a CloudMember with a null
        // name, is not crypt.
        switch (baseMember)
        {
            case IReadonlyLocalMember localBaseMember:
                return localBaseMember.IsCrypt;
            case ApiMember apiMember:
                return apiMember.Path.IsCryptPath();
            case CloudMember cloudMember:
                return cloudMember.Name is not null && IsCryptMember(cloudMember.Name);
        }
        return false;
    }

    /// <summary>
    /// Only LocalMember and ApiMember are supported; any other type throws NotSupportedException.
    /// </summary>
    public string GetLocalNameFrom(IReadonlyBaseMember member)
    {
        switch (member)
        {
            case LocalMember localMember:
                return localMember.Name;
            case ApiMember apiMember:
                return apiMember.LocalName;
        }
        throw new NotSupportedException($"Only usable with {nameof(LocalMember)} and {nameof(ApiMember)}, but was {member.GetType().FullName}");
    }

    public string GetApiNameFrom(IReadonlyBaseMember member)
    {
        // A LocalMember supplies its encrypted name, and every other member is assumed to already
        // carry its API name in Name.
        return member is LocalMember localMember ? localMember.EncryptedName : member.Name;
    }

    public bool IsContainer(IReadonlyBaseMember member)
    {
        return member.IsContainer();
    }

    /// <summary>
    /// A name counts as crypt if it is a container, key file, overflow file or encrypted file name.
    /// </summary>
    private static bool IsCryptMember(string name)
    {
        return name.IsContainerName() || name.IsKeyFileName() || name.IsOverflowFileName() || name.IsEncryptedFileName();
    }
}
