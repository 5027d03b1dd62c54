/*
 * Creates IManualResetEventSlim instances from an initialState flag given by the caller.
 */
namespace Common.Adapter
{
    public interface IManualResetEventSlimFactory
    {
        IManualResetEventSlim Create(bool initialState);
    }
}
