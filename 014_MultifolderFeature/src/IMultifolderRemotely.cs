/*
 * Contract for the remote side of an add: creating an API member, which may be null beside the
 * result, checking for an API conflict, and mapping to API paths.
 */
using Common.DB.Models;
using Core.MultifolderInterfaces;

namespace MultifolderFeature;

public interface IMultifolderRemotely
{
    Task<(MultifolderAddResult Result, ApiMember? ApiMember)> CreateApiMember(string folderPath);
    Task<MultifolderAddConflictResult> CheckForConflictWithApiMember(string folderPath);

    string ToApiPath(string folderPath);
}
