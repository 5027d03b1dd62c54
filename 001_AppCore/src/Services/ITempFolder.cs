
/*
 * Clears a temporary folder; Clear is its only operation.
 */
namespace App.Core.Services;

public interface ITempFolder
{
    void Clear();
}
