/*
 * Declares two parameterless operations, Ensure and ClearAll, neither returning a result.
 */
namespace Sync.Crypt;

public interface ICryptIniFileInspector
{
    void Ensure();
    void ClearAll();
}
