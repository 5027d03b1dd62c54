/*
 * Computes synchronisation hashes. An mhash comes from a member's name, size and Unix modification
 * time, and an nhash is a hash of a name. A chash is a tree of SHA-1 block hashes over file
 * content. Tree block sizes grow 256-fold per level, from 4096 bytes at level 0 to level 5. A
 * level-0 block hash is SHA-1 of 4096 bytes; a higher block sums, modulo 2^160, SHA-1(child hash +
 * child index) over up to 256 non-zero children. Hashes are 20 bytes, shown as 40 lowercase hex
 * characters; string-returning methods turn exceptions into null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Common.Adapter;
using Common.DB.Models;
using Common.DB.Models.BaseModels;
using Common.Logging;
using Common.Services.AppService;
using Core.Utils;
using Crypt;

namespace Core.Services
{
    public class HashSyncService : IHashSyncService
    {
        private readonly ILogger _logger;
        private readonly IAppService _appService;
        private readonly IContentEncryptor _contentEncryptor;
        private readonly IMemoryStreamFactory _memoryStreamFactory;
        private readonly IFileInfoFactory _fileInfoFactory;
        /// <summary>
        /// Twenty zero bytes stand for the hash of empty or all-zero content. The same array is
        /// handed out by GetEmptyHash and GetHashFromHashAndIndex, so writing into it would change
        /// it for every caller.
        /// </summary>
        private static readonly byte[] EmptyHash = new byte[HashLengthInBytes];

        // 20 bytes for SHA1
        private const int HashLengthInBytes = 20;
        // 64 bits for Int64
        private const int Integer64SizeInByte = 8;

        // 256 blocks max :
        private const int MaxBlock = 256;

        // 4Ko max per block of level 0 :
        private const long BlockSizeLevel0 = 4096;
        // 1Mo max per block of level 1 :
        private const long BlockSizeLevel1 = 1048576;
        // 256Mo max per block of level 2 :
        private const long BlockSizeLevel2 = 268435456;
        // 64Go max per block of level 3 :
        private const long BlockSizeLevel3 = 68719476736;
        // 16To max per block of level 4 :
        private const long BlockSizeLevel4 = 17592186044416;

        // 4Po max per block of level 5:
        private const long BlockSizeLevel5 = 4503599627370496;

        /// <summary>
        /// The block reads use this value and the level tables use the constant.
        /// </summary>
        public int Level0BlockSizeInBytes => (int)BlockSizeLevel0;

        /// <summary>
        /// Each level's block is 256 times the one below: 4096 × 256 = 1048576 here. This matches
        /// the 256 children that MaxBlock allows per block.
        /// </summary>
        public int Level1BlockSizeInBytes => (int)BlockSizeLevel1;

        public HashSyncService(ILogger logger, IAppService appService, IContentEncryptor contentEncryptor, 
            IMemoryStreamFactory memoryStreamFactory, IFileInfoFactory fileInfoFactory)
        {
            _logger = logger;
            _appService = appService;
            _contentEncryptor = contentEncryptor;
            _memoryStreamFactory = memoryStreamFactory;
            _fileInfoFactory = fileInfoFactory;
        }

        /// <summary>
        /// Get mhash of member.
        /// </summary>
        public string GetMhash(IReadonlyBaseMember member)
        {
            long timeStamp = member.UnixMtime();

            string memberName = SelectMemberName(member);

            // A null name yields a null mhash without hashing anything.
            if (memberName == null)
            {
                return null;
            }

            // A file hashes its name, size and time; a folder has no size field. This branch comes
            // before the empty-name check, so a file with an empty name is hashed with that empty
            // name. Only a folder's empty name is replaced by
            // _appService.GetCustomRootFolderRealName().
            if (member.IsFile)
            {
                long fileSize = SelectMemberSize(member);

                return GetFileMhashString(memberName, fileSize, timeStamp);
            }
            
            if (string.IsNullOrEmpty(memberName))
            {
                return GetFolderMhashString(_appService.GetCustomRootFolderRealName(), timeStamp);
            }
            
            return GetFolderMhashString(memberName, timeStamp);
        }
        
        public byte[] GetEmptyHash()
        {
            return EmptyHash;
        }

        /// <summary>
        /// Local members use ApiName() instead of Name; every other member uses Name.
        /// </summary>
        private string SelectMemberName(IReadonlyBaseMember member)
        {
            if (member is LocalMember localMember)
            {
                return localMember.ApiName();
            }

            return member.Name;
        }

        /// <summary>
        /// For encrypted local members, the size hashed is the encrypted byte size from the content
        /// encryptor, not the plaintext Size.
        /// </summary>
        private long SelectMemberSize(IReadonlyBaseMember member)
        {
            if (member is LocalMember localMember && localMember.IsCrypt)
            {
                return _contentEncryptor.ToCryptByteSize((ulong)localMember.Size);
            }

            return member.Size;
        }

        /// <summary>
        /// Get hashes for a determined block. It uses RECURSIVITY to create a structure of hash allowing
        /// to comparison between two files.
        /// </summary>
        public IEnumerable<byte> GetLevelBlockChash(IStream stream, int level, long offset, byte blockNum)
        {
            // Levels 0 and 1 have their own readers. Every other level goes to the recursive
            // reader, with stream.Length as the file size.
            switch (level)
            {
                case 0:
                    return GetLevel0BlockChash(stream, offset, blockNum);
                case 1:
                    return GetLevel1BlockChash(stream, stream.Length, offset, blockNum);
                default:
                    return GetLevelBlockChash(stream, stream.Length, level, offset, blockNum);
            }
        }

        /// <summary>
        /// Adds two 20-byte hashes as big-endian unsigned numbers, starting from the last byte and
        /// carrying 1 forward. The carry out of the first byte is dropped, so the sum wraps modulo
        /// 2^160. Example: bytes ending 0x01 0xFF plus bytes ending 0x00 0x01 give bytes ending
        /// 0x02 0x00. Because addition commutes, children can be added in any order.
        /// </summary>
        private static byte[] AddBytesArrayWithoutOverflow(byte[] first, byte[] second)
        {
            int length = HashLengthInBytes;

            byte[] array1 = new byte[HashLengthInBytes];
            bool overflow = false;

            for (int i = 0; i < length; i++)
            {
                // On récupère en décalé les octets un par un en partant de la fin :
                byte valueFirst = first[length - i - 1];
                int valueSecond = second[length - i - 1];
                // The sum is at most 255 + 255 + 1 = 511. The byte cast keeps the low 8 bits, and
                // the flag carries the ninth bit into the next byte.
                int newValue = valueFirst + valueSecond + (overflow ? 1 : 0);
                byte newByteValue = (byte)newValue;
                overflow = newValue > 255;
                array1[length - i - 1] = newByteValue;
            }

            return array1;
        }

        private static bool ArrayContainsOnlyZeros(IEnumerable<byte> array)
        {
            return array.All(a => a == 0);
        }

        private static byte[] GetSHA1Hash(string inputString)
        {
            var encoding = Encoding.UTF8;
            var bytes = encoding.GetBytes(inputString);

            return GetSHA1Hash(bytes);
        }

        private static byte[] GetSHA1Hash(byte[] bytes)
        {
            // Création de l'objet SHA1 :
            using var sha1 = System.Security.Cryptography.SHA1.Create();
            // Récupération d'un b_array de 20 octets représentant le hash SHA1 du flux de bits associé à la chaine de caractères :
            byte[] resultHash = sha1.ComputeHash(bytes);
            return resultHash;
        }

        /// <summary>
        /// Each byte becomes two hex digits, then the whole string is lowercased. For example,
        /// bytes 0x0A 0xFF give "0aff", and an empty sequence gives "".
        /// </summary>
        public string HashToString(IEnumerable<byte> hashedBytes)
        {
            var sb = new StringBuilder();

            foreach (byte b in hashedBytes)
            {
                sb.Append(b.ToString("X2"));
            }

            return sb.ToString().ToLower();
        }

        /// <summary>
        /// Parses pairs of hex digits. An odd trailing character is ignored, so "0a1" gives the
        /// single byte 0x0A. A non-hex pair makes Convert.ToByte throw a FormatException.
        /// </summary>
        public byte[] StringToHash(string text)
        {
            int NumberChars = text.Length / 2;
            var bytes = new byte[NumberChars];
            for (int i = 0; i < NumberChars; i++)
            {
                bytes[i] = System.Convert.ToByte(text.Substring(2 * i, 2), 16);
            }

            return bytes;
        }

        /// <summary>
        /// An all-zero hash stays all-zero instead of being rehashed. Otherwise the result is SHA-1
        /// over 21 bytes: the 20 hash bytes followed by one index byte. As a result, the same child
        /// hash at different positions adds different values to the parent sum.
        /// </summary>
        private static byte[] GetHashFromHashAndIndex(byte[] hashToAdd, byte index)
        {
            // Ne pas faire le hash de l'index si c'est un hash de vide (mort thermique / big bang)
            if (ArrayContainsOnlyZeros(hashToAdd))
            {
                return EmptyHash;
            }

            byte[] array = new byte[HashLengthInBytes + 1];
            Buffer.BlockCopy(hashToAdd, 0, array, 0, HashLengthInBytes);
            array[HashLengthInBytes] = index;
            return GetSHA1Hash(array);
        }

        /// <summary>
        /// The tree depth comes from the file's current length on disk.
        /// </summary>
        private int GetMaxBlockLevelForFile(string filePath)
        {
            long fileSize = _fileInfoFactory.NewFileInfo(filePath).Length;

            return GetMaxBlockLevelForFileSize(fileSize);
        }

        /// <summary>
        /// Returns the smallest level whose block size covers the whole file. For example, 4096
        /// bytes gives 0, 4097 gives 1 and 1048577 gives 2. Sizes of zero or below give 0, and
        /// anything above 17592186044416 bytes (16 TiB) gives 5.
        /// </summary>
        public int GetMaxBlockLevelForFileSize(long fileSize)
        {
            // Calcul du niveau max (en fonction de la tailles en octets du fichier) :
            if (fileSize <= BlockSizeLevel0)
            {
                return 0;
            }

            if (fileSize <= BlockSizeLevel1)
            {
                return 1;
            }

            if (fileSize <= BlockSizeLevel2)
            {
                return 2;
            }

            if (fileSize <= BlockSizeLevel3)
            {
                return 3;
            }

            if (fileSize <= BlockSizeLevel4)
            {
                return 4;
            }

            return 5;
        }

        /// <summary>
        /// Any level outside 0 to 4, including negative values, falls through to the level-5 size.
        /// </summary>
        public long GetBlockSizeForLevel(int level)
        {
            switch (level)
            {
                case 0:
                    return BlockSizeLevel0;
                case 1:
                    return BlockSizeLevel1;
                case 2:
                    return BlockSizeLevel2;
                case 3:
                    return BlockSizeLevel3;
                case 4:
                    return BlockSizeLevel4;
                default:
                    return BlockSizeLevel5; // Valeur Level 5
            }
        }

        private byte[] GetLevel0BlockChash(IStream stream, long offset, byte index)
        {
            // Reads one 4096-byte block at offset + index × 4096. Bytes the single Read does not
            // fill stay zero, so a short final block is hashed as if it were padded with zeros to
            // 4096 bytes.
            byte[] destinationArray = new byte[Level0BlockSizeInBytes];

            try
            {
                stream.Seek(offset + index * Level0BlockSizeInBytes, SeekOrigin.Begin);
                stream.Read(destinationArray, 0, Level0BlockSizeInBytes);
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to read level '0' block  in file '{stream}'. Offset : {offset}", ex);
                // Read errors are logged and rethrown unchanged, so callers see the original
                // exception.
                throw;
            }

            // An all-zero block, which includes a block lying wholly past the end, gets the zero
            // hash instead of SHA-1. Such regions therefore add nothing to the parent sum.
            if (ArrayContainsOnlyZeros(destinationArray))
            {
                return new byte[HashLengthInBytes];
            }

            byte[] array = new byte[Level0BlockSizeInBytes];
            Buffer.BlockCopy(destinationArray, 0, array, 0, destinationArray.Length);
            return GetSHA1Hash(array);
        }

        /// <summary>
        /// Hashes level-1 block number index, which covers 256 level-0 blocks starting at offset +
        /// index × 1048576. The result is the wrapped sum of their indexed hashes.
        /// </summary>
        private byte[] GetLevel1BlockChash(IStream stream, long fileSize, long offset, byte index)
        {
            // The level-1 block index selects a 1 MiB range.
            long level1BlockSize = GetBlockSizeForLevel(1);
            offset += level1BlockSize * index;
            byte[] hashAccumulator = new byte[HashLengthInBytes];

            for (int i = 0; i < MaxBlock; i++)
            {
                // The test uses >, so a block starting exactly at fileSize is still read; it comes
                // back all zero and is skipped. Example: offset 0 and fileSize 10000 read blocks
                // 0, 1 and 2 (starting at 0, 4096 and 8192). The loop stops at block 3, which
                // starts at 12288.
                if (offset + i * Level0BlockSizeInBytes > fileSize)
                {
                    break;
                }

                var chash = GetLevel0BlockChash(stream, offset, (byte)i);

                if (!ArrayContainsOnlyZeros(chash))
                {
                    hashAccumulator = AddBytesArrayWithoutOverflow(GetHashFromHashAndIndex(chash, (byte)i), hashAccumulator);
                }
            }
            return hashAccumulator;
        }

        /// <summary>
        /// The level is chosen from the file length, then top-level block 0 at offset 0 is hashed.
        /// Every hash helper returns an already filled array, so the stream can be disposed when
        /// this method returns. A file of at most 4096 bytes gets a plain SHA-1 of its padded
        /// block. An empty file gets 20 zero bytes.
        /// </summary>
        private IEnumerable<byte> GetChash(string filePath)
        {
            int maxBlockLevel = GetMaxBlockLevelForFile(filePath);
            using IStream stream = new FileStreamAdapter(filePath, FileMode.Open, FileAccess.Read,
                FileShare.Read | FileShare.Write | FileShare.Delete);

            return GetLevelBlockChash(stream, maxBlockLevel, offset: 0, blockNum: 0);
        }

        // Utiliser les unixTimeStamp, pas les DateTime pour des questions d'unicité :
        private static IEnumerable<byte> GetMhash(string filename, long size, long timestamp)
        {
            // Builds a 36-byte record and returns its SHA-1. The record holds the SHA-1 of the
            // UTF-8 name (20 bytes), then the size (8 bytes), then the timestamp (8 bytes), both
            // numbers in BitConverter's machine byte order.
            byte[] nameHash = GetSHA1Hash(filename);

            int pos = 0;

            byte[] fileDescriptionArray = new byte[36];

            Buffer.BlockCopy(nameHash, 0, fileDescriptionArray, pos, nameHash.Length);
            pos += nameHash.Length;
            byte[] sizeArray = BitConverter.GetBytes(size);
            Buffer.BlockCopy(sizeArray, 0, fileDescriptionArray, pos, sizeArray.Length);
            pos += sizeArray.Length;
            byte[] timestampArray = BitConverter.GetBytes(timestamp);
            Buffer.BlockCopy(timestampArray, 0, fileDescriptionArray, pos, timestampArray.Length);

            byte[] mhashBytes = GetSHA1Hash(fileDescriptionArray);

            return mhashBytes;
        }

        // Utiliser les unixTimeStamp, pas les DateTime pour des questions d'unicité :
        private static IEnumerable<byte> GetMhash(string name, long timestamp)
        {
            // This is the folder form: a 28-byte record of the name hash followed by the
            // timestamp, with no size field.
            byte[] nameHash = GetSHA1Hash(name);
            int pos = 0;

            byte[] folderDescriptionArray = new byte[28];

            Buffer.BlockCopy(nameHash, 0, folderDescriptionArray, pos, nameHash.Length);
            pos += nameHash.Length;
            byte[] timestampArray = BitConverter.GetBytes(timestamp);
            Buffer.BlockCopy(timestampArray, 0, folderDescriptionArray, pos, timestampArray.Length);

            return GetSHA1Hash(folderDescriptionArray);
        }

        /// <summary>
        /// Recursive reader for level 2 and above. Block index spans 256 blocks of the level below,
        /// starting at offset + index × this level's block size. Level 2 delegates to the level-1
        /// reader; higher levels recurse here. Example: a 314572800-byte file is level 3, and its
        /// block 0 reads level-2 children at 0 and 268435456. It stops at child 2, which starts at
        /// 536870912.
        /// </summary>
        private byte[] GetLevelBlockChash(IStream stream, long fileSize, int level, long offset, byte index)
        {
            long level_n_block_size = GetBlockSizeForLevel(level);
            long level_n_1_block_size = GetBlockSizeForLevel(level - 1);

            offset += level_n_block_size * index;
            byte[] chash_accumulator = new byte[HashLengthInBytes];

            for (int i = 0; i < MaxBlock; i++)
            {
                if (offset + i * level_n_1_block_size > fileSize)
                {
                    break;
                }

                byte[] chash_n_1 = level == 2
                    ? GetLevel1BlockChash(stream, fileSize, offset, (byte)i)
                    : GetLevelBlockChash(stream, fileSize, level - 1, offset, (byte)i);

                // Children whose hash is zero, such as all-zero regions, are left out of the
                // parent sum.
                if (!ArrayContainsOnlyZeros(chash_n_1))
                {
                    chash_accumulator = AddBytesArrayWithoutOverflow(GetHashFromHashAndIndex(chash_n_1, (byte)i), chash_accumulator);
                }
            }
            return chash_accumulator;
        }

        // Utiliser les unixTimeStamp, pas les DateTime pour des questions d'unicité :
        private string GetFileMhashString(string filename, long size, long timestamp)
        {
            try
            {
                var mhashBytes = GetMhash(filename, size, timestamp);

                return HashToString(mhashBytes);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The argument is a file path read from disk. Any exception while sizing, opening or
        /// reading the file yields null.
        /// </summary>
        public string GetFileChashString(string fileName)
        {
            try
            {
                var chashBytes = GetChash(fileName);

                return HashToString(chashBytes);
            }
            catch
            {
                return null;
            }
        }

        // Utiliser les unixTimeStamp, pas les DateTime pour des questions d'unicité :
        private string GetFolderMhashString(string name, long timestamp)
        {
            try
            {
                var mhashBytes = GetMhash(name, timestamp);

                return HashToString(mhashBytes);
            }
            catch
            {
                return null;
            }
        }

        public string GetNhashString(IReadonlyCloudMember cloudMember)
        {
            return GetNhashString(cloudMember.Name);
        }

        public string GetNhashString(IReadonlyLocalMember localMember)
        {
            return GetNhashString(localMember.ApiName());
        }

        /// <summary>
        /// The nhash is the SHA-1 of the string's UTF-8 bytes, always 40 lowercase hex characters.
        /// A null string gives null.
        /// </summary>
        public string GetNhashString(string inputString)
        {
            try
            {
                if (inputString == null)
                {
                    return null;
                }

                var resultHash = GetSHA1Hash(inputString);

                return HashToString(resultHash);
            }
            catch
            {
                return null;
            }
        }

        public string GetEmptyHashString()
        {
            try
            {
                return HashToString(EmptyHash);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Parses both hex strings, adds them with wraparound and formats the result. A null input,
        /// a non-hex pair, or a string too short to give 20 bytes makes the addition throw, and any
        /// of these yields null.
        /// </summary>
        public string AddHashesWithoutOverflow(string first, string second)
        {
            if (first == null || second == null)
            {
                return null;
            }

            try
            {
                return HashToString(AddBytesArrayWithoutOverflow(StringToHash(first), StringToHash(second)));
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The offset is a position inside chunk, not in the file. The 4096-byte block starting
        /// there is hashed.
        /// </summary>
        public byte[] GetLevel0ChashForChunk(byte[] chunk, int offset)
        {
            using IStream stream = _memoryStreamFactory.NewMemoryStream(chunk);
            return GetLevel0BlockChash(stream, offset, 0);
        }

        /// <summary>
        /// Treats chunk as a whole file: chunk.Length is the size limit, and offset is where the
        /// level-1 block starts within the array.
        /// </summary>
        public byte[] GetLevel1ChashForChunk(byte[] chunk, int offset)
        {
            using IStream stream = _memoryStreamFactory.NewMemoryStream(chunk);
            return GetLevel1BlockChash(stream, chunk.Length, offset, 0);
        }

        /// <summary>
        /// The index is cast to byte, so 256 wraps to 0. The indexed second hash is added to
        /// firstHash, which is the same step a parent performs for each child.
        /// </summary>
        public byte[] AddIndexedHash(byte[] firstHash, byte[] secondHash, int index)
        {
            var indexedHash = GetHashFromHashAndIndex(secondHash, (byte)index);

            return AddBytesArrayWithoutOverflow(firstHash, indexedHash);
        }
    }
}
