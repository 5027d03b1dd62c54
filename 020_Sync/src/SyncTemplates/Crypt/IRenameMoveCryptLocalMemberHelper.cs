/*
 * Declares how a crypt LocalMember's key and overflow records are updated after a rename or move.
 * Each kind has a file overload, taking IFileName, and a folder overload, taking IDirName. Every
 * method receives the IFastChangesetCache, and only the file overloads take a new parent id.
 */
using System.Security.Cryptography;
using AutoMapper;
using Common.DB.Models;
using Common.Infrastructure;
using Crypt;
using NLog;
using Sync.Synchronization.Crypt;
using Sync.Synchronization;
using Sync.Synchronization.SyncEngine;
using Sync.SyncEngine;

namespace Sync.SyncTemplates.Crypt
{
    public interface IRenameMoveCryptLocalMemberHelper
    {
        void UpdateKeyMember(LocalMember localMember, ContentKey newParentKey, IFileName names, string newNamePlain, long newParentId, IFastChangesetCache fastChangesetCache);
        void UpdateKeyMember(LocalMember folder, ContentKey newParentKey, IDirName names, string newNamePlain, IFastChangesetCache fastChangesetCache);
        void UpdateOverflowMember(LocalMember fileLocalMember, IFileName names, long newParentId, IFastChangesetCache fastChangesetCache);
        void UpdateOverflowMember(LocalMember folder, IDirName names, IFastChangesetCache fastChangesetCache);
    }
}
