/*
 * Exposes one on/off flag that callers read through IsEnabled.
 */
namespace Common.Crypt
{
    public interface ICryptFeatureFlag
    {
        bool IsEnabled { get; }
    }
}
