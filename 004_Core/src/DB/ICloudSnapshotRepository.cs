/*
 * Cloud member storage with generic CRUD, pid lookups and a query for the root-level members.
 */
using Common.DB.Models;
using System.Collections.Generic;

namespace Core.DB
{
    public interface ICloudSnapshotRepository : IRepository<CloudMember>, IPidRepository<CloudMember>
    {
        List<CloudMember> GetRoot();
    }
}
