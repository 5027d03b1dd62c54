/*
 * Builds a layered content hash step by step from streamed data. For level 0 or 1 files, each
 * chunk is hashed whole into a single slot. Larger files are split into level-1 blocks whose
 * hashes accumulate in level 2. Each level holds at most 256 indexed hashes before its combined
 * hash moves up one level. CalculateChash folds the partly filled levels upward and returns the
 * top-level hash as a string.
 */
using Core.Services;
using Sync.Synchronization;

namespace Sync.Services;

public class AccumulatingChashCalculator : IAccumulatingChashCalculator
{
    /// <summary>
    /// A chunk longer than five level-1 blocks contributes only its first five block hashes.
    /// </summary>
    private const int MaxNumberOfLevel1Chunks = 5;
    private const int MaxBlocksInLevel = 256;
    private readonly IHashSyncService _hashSyncService;
    private readonly int _level;
    /// <summary>
    /// _hashes[i] is the running combined hash of level i; _levelIndices[i] is the index the next
    /// hash added there gets. Both have _level + 1 entries.
    /// </summary>
    private byte[][] _hashes = null!;
    private int[] _levelIndices = null!;

    public AccumulatingChashCalculator(IHashSyncService hashSyncService, long fileSize)
    {
        _hashSyncService = hashSyncService;
        _level = _hashSyncService.GetMaxBlockLevelForFileSize(fileSize);
        InitializeByLevel();
    }

    public void AddChunk(byte[] chunk)
    {
        switch (_level)
        {
            // At levels 0 and 1 each call replaces the stored hash with one computed from offset 0
            // of the chunk, so only the last chunk passed counts.
            case 0: _hashes[0] = _hashSyncService.GetLevel0ChashForChunk(chunk, 0); return;
            case 1: _hashes[1] = _hashSyncService.GetLevel1ChashForChunk(chunk, 0); return;
            default: AddLevel1HashesByChunk(chunk); break;
        }
    }

    /// <summary>
    /// Takes an already computed level-1 hash. Like chunk input it lands in level 2, so the slot
    /// exists only when _level is at least 2.
    /// </summary>
    public void AddLevel1Hash(byte[] level1Hash)
    {
        CalculateOverflowRecursively(2);
        AddHashToLevel(level1Hash, 2);
    }

    public string CalculateChash()
    {
        // Levels 0 to 2 have nothing below to fold in, so the stored hash is already the result.
        if (_level < 3)
            return _hashSyncService.HashToString(_hashes[_level]);

        // Folds each partial level into the one above, starting from level 2, so the last
        // incomplete blocks are included; this changes the stored hashes.
        FinalizeHashesRecursively(_level);
        return _hashSyncService.HashToString(_hashes[_level]);
    }

    private void InitializeByLevel()
    {
        _hashes = new byte[_level + 1][];
        for (var i = 0; i < _level + 1; i++) _hashes[i] = _hashSyncService.GetEmptyHash();
        _levelIndices = new int[_level + 1];
    }

    private void AddLevel1HashesByChunk(byte[] chunk)
    {
        for (var offset = 0; offset < MaxNumberOfLevel1Chunks; offset++)
        {
            // count is the byte offset of the current block. With block size B and a chunk of
            // 2.5B, offsets 0, B and 2B are hashed, and the loop stops at 3B.
            var count = offset * _hashSyncService.Level1BlockSizeInBytes;
            if (count >= chunk.Length)
                break;
            // Overflow is settled before adding, so the new hash never gets an index past 255.
            CalculateOverflowRecursively(2);
            var level1Hash = _hashSyncService.GetLevel1ChashForChunk(chunk, count);
            AddHashToLevel(level1Hash, 2);
        }
    }

    private void CalculateOverflowRecursively(int currentLevel)
    {
        if (currentLevel > _level)
            return;

        if (LevelReachedBlockLimit(currentLevel))
        {
            // Higher levels are checked first so the receiving level has room. With levels 2 and 3
            // both at 256, level 3 folds into level 4 before level 2 folds into level 3.
            CalculateOverflowRecursively(currentLevel + 1); // calc in higher level
            CalculateOverflow(currentLevel);
        }
    }

    private bool LevelReachedBlockLimit(int level) => _levelIndices[level] == MaxBlocksInLevel;

    private void CalculateOverflow(int currentLevel)
    {
        AddHashToLevel(_hashes[currentLevel], currentLevel + 1);
        // After its hash moves up, the level restarts from an empty hash at index 0.
        ResetLevel(currentLevel);
    }

    private void ResetLevel(int currentLevel)
    {
        _hashes[currentLevel] = _hashSyncService.GetEmptyHash();
        _levelIndices[currentLevel] = 0;
    }

    private void AddHashToLevel(byte[] hash, int level)
    {
        // The hash's position within the level is passed to the combining service along with the
        // hash.
        _hashes[level] = _hashSyncService.AddIndexedHash(_hashes[level], hash, _levelIndices[level]);
        _levelIndices[level]++;
    }

    private void FinalizeHashesRecursively(int currentLevel)
    {
        if (currentLevel == 2)
            return;
        var lowerLevel = currentLevel - 1;
        // Lower levels are finished first so their final hash is complete before it is added here.
        // Level 2 is the base case because only hashes are added to it.
        FinalizeHashesRecursively(lowerLevel);
        // Makes room at this level before the lower level's final hash is added.
        if (LevelReachedBlockLimit(currentLevel))
            CalculateOverflow(currentLevel);
        AddHashToLevel(_hashes[lowerLevel], currentLevel);
    }
}
