/*
 * Holds the outcome of a multifolder add conflict check as a case value, plus an ApiMember and a
 * local path that are filled only for some cases; the static factories set those fields
 * consistently per case, and the boolean properties classify the case.
 */
using Common.DB.Models;

namespace MultifolderFeature;

public readonly record struct MultifolderAddConflictResult(
    MultifolderAddConflictCase ConflictCase,
    ApiMember? ApiMember,
    string? ConflictingLocalPath)
{
    public static MultifolderAddConflictResult NoConflict =>
        new(MultifolderAddConflictCase.NoConflict, null, null);

    /// <summary>
    /// This is the only case that carries a conflicting local path.
    /// </summary>
    public static MultifolderAddConflictResult ConflictWithLocalFolder(ApiMember apiMember,
        string conflictingLocalPath) => new(MultifolderAddConflictCase.ConflictWithLocalFolder, apiMember,
        conflictingLocalPath);

    public static MultifolderAddConflictResult ConflictWithoutLocalFolder(ApiMember apiMember) =>
        new(MultifolderAddConflictCase.ConflictWithoutLocalFolder, apiMember, null);
    
    /// <summary>
    /// Carries neither a member nor a path.
    /// </summary>
    public static MultifolderAddConflictResult CryptConflict() =>
        new(MultifolderAddConflictCase.CryptConflict, null, null);

    /// <summary>
    /// True for every case except NoConflict, so CryptConflict also counts as a conflict.
    /// </summary>
    public bool IsConflict => ConflictCase != MultifolderAddConflictCase.NoConflict;
    public bool IsConflictWithLocalFolder => ConflictCase == MultifolderAddConflictCase.ConflictWithLocalFolder;
    public bool IsCryptConflict => ConflictCase == MultifolderAddConflictCase.CryptConflict;
}
