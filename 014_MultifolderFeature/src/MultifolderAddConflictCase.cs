/*
 * Outcomes of an add conflict check: none, with or without a local folder, or crypt.
 */
namespace MultifolderFeature;

public enum MultifolderAddConflictCase
{
    NoConflict,
    ConflictWithLocalFolder,
    ConflictWithoutLocalFolder,
    CryptConflict,
}
