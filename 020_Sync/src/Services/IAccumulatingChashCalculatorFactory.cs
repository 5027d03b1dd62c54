/*
 * Supplies an IAccumulatingChashCalculator for a given long fileSize.
 */
using Sync.Synchronization;

namespace Sync.Services;

public interface IAccumulatingChashCalculatorFactory
{
    IAccumulatingChashCalculator GetAccumulatingChashCalculator(long fileSize);
}
