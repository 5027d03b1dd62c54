/*
 * Exposes the Now, Today and UtcNow moments as IDateTime wrappers for callers.
 */
namespace Common.Adapter
{
    public interface IDateTimeFactory
    {
        IDateTime Now { get; }

        IDateTime Today { get; }

        IDateTime UtcNow { get; }
    }
}
