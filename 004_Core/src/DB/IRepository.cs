using Common.DB.Models.BaseModels;
using System.Collections.Generic;

namespace Core.DB
{
    /// <summary>
    /// Basic create, read, update and delete operations; each write returns a long result.
    /// </summary>
    public interface IRepository<T> where T : BaseModel, new()
    {
        long Update(T model);
        /// <summary>
        /// Warning, the echo_model will not be returned with the attributes that were inserted. 
        /// The caller needs to carry them themself and the path might point to something different
        /// due to autorename.
        /// </summary>
        long UpdateAll(IEnumerable<T> models);
        long Insert(T model);
        long Delete(T model);
        List<T> GetAll();
    }
}
