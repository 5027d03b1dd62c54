/*
 * Computes and formats the chash, nhash and mhash values used to compare members. Chashes are
 * built per block from a stream at a given level and offset, or per whole file, and level 0 and
 * level 1 have separate block sizes. Nhashes come from a string or from a cloud or local member,
 * and an mhash comes from any base member. Hashes exist both as byte arrays and as strings, and
 * HashToString turns bytes into the string form.
 */
using System.Collections.Generic;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;

namespace Core.Services
{
    public interface IHashSyncService
    {
        string HashToString(IEnumerable<byte> hashedBytes);

        /// <summary>
        /// blockNum is a byte, so one call can address at most 256 blocks, numbered 0 to 255.
        /// </summary>
        IEnumerable<byte> GetLevelBlockChash(IStream stream, int level,
             long offset, byte blockNum);

        string GetFileChashString(string fileName);

        string GetEmptyHashString();

        int Level0BlockSizeInBytes { get; }
        int Level1BlockSizeInBytes { get; }

        int GetMaxBlockLevelForFileSize(long fileSize);

        string AddHashesWithoutOverflow(string first, string second);

        string GetNhashString(string inputString);

        string GetNhashString(IReadonlyCloudMember cloudMember);

        string GetNhashString(IReadonlyLocalMember cloudMember);

        string GetMhash(IReadonlyBaseMember member);

        byte[] GetEmptyHash();

        byte[] GetLevel0ChashForChunk(byte[] chunk, int offset);

        byte[] GetLevel1ChashForChunk(byte[] chunk, int offset);

        byte[] AddIndexedHash(byte[] firstHash, byte[] secondHash, int index);
    }
}
