/*
 * Stores crypt containers keyed by luid: initialize the database first, then insert, list, test
 * for a luid, or delete a batch of luids.
 */
using Common.DB.Models;
using System.Collections.Generic;

namespace Core.DB
{
    public interface ICryptContainerRepository
    {
        void InitializeDatabase();
        void Insert(CryptContainer cryptContainer);
        List<CryptContainer> GetAll();
        void DeleteByLuids(List<string> luidList);

        bool Contains(string luid);
    }
}
