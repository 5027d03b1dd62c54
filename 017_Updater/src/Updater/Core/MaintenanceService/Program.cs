/*
 * Main has an empty body, so running this assembly exits at once.
 */
namespace Updater.Core.MaintenanceService
{
    internal static class Program
    {
        private static void Main()
        {
        }
    }
}
