/*
 * Contract for preparing, locking, unlocking and removing the local downloads-folder setup of
 * multifolders, and for resolving crypt export paths.
 */
namespace MultifolderFeature.FolderLocking;

public interface IMultifolderLocalStructure
{
    void InitializeMultifolderInfrastructure();
    void UninitializeSingleMultifolderInfrastructure(string folderPath);
    void UnlockAllMultifolder();
    void LockSingleMultifolder(string folderPath);
    void UnlockSingleMultifolder(string folderPath);

    string GetCryptExportPath(string source, string target);
}
