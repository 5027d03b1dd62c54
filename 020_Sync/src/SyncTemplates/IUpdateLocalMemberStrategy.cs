/*
 * Declares two LocalMember operations: renaming it and deleting its metadata.
 */
using Common.DB.Models;

namespace Sync.SyncTemplates
{
    public interface IUpdateLocalMemberStrategy
    {
        void Rename(LocalMember member, string newName);
        void DeleteMetadataToTriggerL2RCreation(LocalMember member);
    }
}
