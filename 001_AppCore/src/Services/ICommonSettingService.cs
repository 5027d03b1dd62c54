/*
 * Returns a version string and accepts one with no result.
 */
namespace App.Core.Services
{
    public interface ICommonSettingService
    {
        string GetAssemblyVersion();
        
        void ReadAndUpdateVersionIfChanged(string version);
    }
}
