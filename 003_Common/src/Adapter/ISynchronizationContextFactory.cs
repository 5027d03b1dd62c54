/*
 * Gives access to the current ISynchronizationContext through its Current property.
 */
namespace Common.Adapter
{
    public interface ISynchronizationContextFactory
    {
        ISynchronizationContext Current { get; }
    }
}
