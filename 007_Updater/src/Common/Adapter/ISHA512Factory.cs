/*
 * Supplies an ISHA512 hasher wrapper through Create.
 */
namespace Updater.Common.Adapter
{
    public interface ISHA512Factory
    {
        ISHA512 Create();
    }
}
