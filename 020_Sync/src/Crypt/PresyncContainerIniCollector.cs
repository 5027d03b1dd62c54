/*
 * Keeps in memory the file system entries whose path holds a valid container ini. The post-sync
 * cleaner reads them through Enumerate and empties the list with Clear.
 */
using System.Collections.Generic;
using Common.Adapter;
using Core.Crypt;

namespace Sync.Crypt;

public class PresyncContainerIniCollector : IPresyncContainerIniCollector
{
    private readonly List<IFileSystemInfo> _inis;
    private readonly ILocalContainerIni _localContainerIni;

    public PresyncContainerIniCollector(ILocalContainerIni localContainerIni)
    {
        _localContainerIni = localContainerIni;
        _inis = new List<IFileSystemInfo>();
    }
        
    public IReadOnlyCollection<IFileSystemInfo> Enumerate => _inis;

    public void Collect(IFileSystemInfo ini)
    {
        if (_localContainerIni.ContainsValidIni(ini.FullName))
        {
            // Duplicates are not filtered, so adding the same entry twice lists it twice.
            _inis.Add(ini);
        }
    }

    public void Clear()
    {
        _inis.Clear();
    }
}
