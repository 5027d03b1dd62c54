/*
 * Records durations keyed by operation name and returns them as a name-to-TimeSpan map, so one
 * duration is held per name.
 */
using System.Collections.Generic;

namespace Core.Logging
{
    public interface IPerformanceLogger
    {
        void StartMeasuring(string operationName);
        void StopMeasuring(string operationName);

        void Reset();

        Dictionary<string, System.TimeSpan> GetPerformanceLogs();
    }
}
