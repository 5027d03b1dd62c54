/*
 * One parameterless void call.
 */
namespace App.Core.Services
{
    public interface IOfficeCloudStorageService
    {
        void RegisterOrUpdate();
    }
}
