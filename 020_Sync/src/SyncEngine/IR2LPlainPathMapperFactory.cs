using Sync.Synchronization.SyncEngine;

namespace Sync.SyncEngine
{
    /// <summary>
    /// Factory which contstructs the <see cref="IR2LPlainPathMapper"/>
    /// which service is dependent on the current State of the state machine
    /// </summary>
    public interface IR2LPlainPathMapperFactory
    {
        /// <summary>
        /// Returns an instance of the <see cref="IR2LPlainPathMapper"/>
        /// </summary>
        /// <returns></returns>
        IR2LPlainPathMapper GetR2LPlainPathMapper();
    }
}
