/*
 * One read-write string property.
 */
namespace App.Core.Services
{
    public interface ICommonSettings
    {
        string AssemblyVersion { get; set; }
    }
}
