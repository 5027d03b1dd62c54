using Common.DB.Models;

namespace Sync.SyncEngine;

/// <summary>
/// Mapping service to obtain a LocalPath for and ApiMember during an R2L operation
/// </summary>
public interface IR2LPathMapper
{
    /// <summary>
    /// Method to retrieve a local path for an ApiMember during an R2L operation
    /// </summary>
    /// <param name="apiMember"></param>
    /// <returns></returns>
    string Map(ApiMember apiMember);
}
