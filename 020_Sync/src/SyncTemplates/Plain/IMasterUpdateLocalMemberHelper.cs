/*
 * Declares builders returning an updated LocalMember: one from a new parent ContentKey, key file
 * name and plain name, the other from overflow name and bytes.
 */
using AutoMapper;
using Common.DB.Models;
using Crypt;

namespace Sync.SyncTemplates.Plain
{
    public interface IMasterUpdateLocalMemberHelper
    {
        LocalMember GetUpdatedKeyMember(LocalMember folder, ContentKey newParentKey, string newKeyFileName,
            string newNamePlain);

        LocalMember GetUpdatedOverflowMember(LocalMember folder, string newOverflowFileName,
            byte[] newOverflowData);
    }
}
