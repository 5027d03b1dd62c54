namespace Core.Logging;

/// <summary>
/// Measures nothing: performance logging is switched off in this build.
/// </summary>
public class EmptyPerformanceLogger : IPerformanceLogger
{
    public void StartMeasuring(string operationName) { }
    public void StopMeasuring(string operationName) { }
    public void Reset() { }
    public Dictionary<string, TimeSpan> GetPerformanceLogs() => new();
}

/// <summary>
/// Measures nothing: memory logging is switched off in this build.
/// </summary>
public class EmptyMemoryLogger : IMemoryLogger
{
    public void Start(MemoryMeasurePoint operationName) { }
    public void TakeSnapshot(MemoryMeasurePoint operationName) { }
    public void Stop(MemoryMeasurePoint operationName) { }
    public Dictionary<MemoryMeasurePoint, double> GetData() => new();
}
