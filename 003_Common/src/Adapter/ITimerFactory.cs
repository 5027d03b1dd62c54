/*
 * Creates ITimer instances, either without arguments or with an interval value.
 */
namespace Common.Adapter
{
    public interface ITimerFactory
    {
        ITimer New();

        ITimer New(double interval);
    }
}
