/*
 * Creates a new calculator for each file, sized by the file's length and sharing the injected hash
 * service. A calculator keeps running state, so one instance cannot serve several files.
 */
using Core.Services;
using Sync.Synchronization;

namespace Sync.Services;

public class AccumulatingChashCalculatorFactory : IAccumulatingChashCalculatorFactory
{
    private readonly IHashSyncService _hashSyncService;

    public AccumulatingChashCalculatorFactory(IHashSyncService hashSyncService)
    {
        _hashSyncService = hashSyncService;
    }

    public IAccumulatingChashCalculator GetAccumulatingChashCalculator(long fileSize)
    {
        return new AccumulatingChashCalculator(_hashSyncService, fileSize);
    }
}
