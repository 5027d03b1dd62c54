using Common.DB.Models.BaseModels;
using System.Collections.Generic;

namespace Core.DB
{
    /// <summary>
    /// Repository operations that find models by pid, the identifier assigned by the service.
    /// </summary>
    public interface IPidRepository<T> where T : BasePidModel, new()
    {
        /// <summary>
        /// Use it, if you know what you do...
        /// </summary>
        T GetByPid(string pid);
        /// <summary>
        /// Inserts all models, which do not exist in the database (checks if model.Pid is already in the Database)
        /// </summary>
        long InsertAllIfNotExists(IEnumerable<T> models);
    }
}
