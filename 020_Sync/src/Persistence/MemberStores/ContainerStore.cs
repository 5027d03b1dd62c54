/*
 * Holds cloned crypt containers in memory by id, with a second index from Luid to id, so GetByLuid
 * resolves through the id index. Values are cloned on the way in and on the way out, so stored
 * containers cannot be changed from outside.
 */
using System.Collections.Generic;
using Common.DB.Models;
using Sync.Persistence.Indexes;

namespace Sync.Persistence.MemberStores;

internal class ContainerStore
{
    private readonly IIndex<long, CryptContainer> _containersById = new DictionaryIndex<long, CryptContainer>();
    private readonly IIndex<string, long> _luidIndex = new DictionaryIndex<string, long>();

    public IReadOnlyCollection<CryptContainer> Containers => _containersById.Values;

    public void Insert(CryptContainer container)
    {
        // The Luid is indexed for every container whatever its value, unlike the Pid check in the
        // cloud member store.
        _containersById.Insert(container.Id, Clone(container));
        InsertLuidIndex(container);
    }

    public CryptContainer GetById(long id)
    {
        return Clone(_containersById[id]);
    }

    public CryptContainer GetByLuid(string luid)
    {
        var id = _luidIndex[luid];
        return GetById(id);
    }

    public bool ContainsById(long id)
    {
        return _containersById.ContainsKey(id);
    }

    public bool ContainsByLuid(string luid)
    {
        return _luidIndex.ContainsKey(luid);
    }

    public void Delete(CryptContainer container)
    {
        _containersById.Delete(container.Id);

        // The Luid entry is removed only if it is present.
        if (ContainsByLuid(container.Luid))
        {
            _luidIndex.Delete(container.Luid);
        }
    }

    public void Clear()
    {
        _containersById.Clear();
        _luidIndex.Clear();
    }

    private static CryptContainer Clone(CryptContainer container)
    {
        return (CryptContainer)container.Clone();
    }

    private void InsertLuidIndex(CryptContainer container)
    {
        _luidIndex.Insert(container.Luid, container.Id);
    }
}
