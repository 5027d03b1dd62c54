/*
 * Contract for asynchronously finding a conflict between a folder path and an existing member.
 */
namespace MultifolderFeature;

public interface IExistingMemberConflict
{
    Task<MultifolderAddConflictResult> FindConflict(string folderPath);
}
