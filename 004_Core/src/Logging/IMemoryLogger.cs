using System.Collections.Generic;

namespace Core.Logging
{
    public interface IMemoryLogger
    {
        /// <summary>
        /// Takes the first snapshot, which later TakeSnapshot and Stop calls for this operation
        /// measure against.
        /// </summary>
        void Start(MemoryMeasurePoint operationName);

        /// <summary>
        /// Takes Snapshot of memory and saves <OperationName> as key and <Current TakSnapshot Memory - Current Snapshot Memory> 
        /// as value to Dictionary. Value is Difference in MB.
        /// In each call, secret snapshot is replaced with current snapshot. At first run, current snapshot is initialized with 
        /// snapshot taken in Start call.
        /// </summary>
        void TakeSnapshot(MemoryMeasurePoint operationName);

        /// <summary>
        /// Stops measuring peak memory, calculates difference between Peak Memory taken in TakeSnapshot, and 
        /// Peak memory taken in Start. 
        /// Saves <OperationName> as key and peakdifference as a Dictionary value. Value is in MB.
        /// </summary>
        void Stop(MemoryMeasurePoint operationName);

        /// <summary>
        /// Returns the memory differences recorded so far, in MB, keyed by measure point.
        /// </summary>
        Dictionary<MemoryMeasurePoint, double> GetData();
    }
}
