/*
 * Contract for the local side of an add: setup and a database entry from the API member, a safety
 * copy, and conflict resolution.
 */
using Common.DB.Models;

namespace MultifolderFeature;

public interface IMultifolderLocally
{
    void Initialize(string folderPath, ApiMember apiMember);
    void CreateDatabaseEntry(string folderPath, ApiMember apiMember);

    void CreateSafetyCopy(string folderPath);

    bool TrySolveConflict(MultifolderAddConflictResult conflictResult);
}
