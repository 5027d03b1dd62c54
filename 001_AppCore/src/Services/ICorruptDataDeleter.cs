/*
 * One parameterless void Delete call.
 */
namespace App.Core.Services
{
    public interface ICorruptDataDeleter
    {
        void Delete();
    }
}
