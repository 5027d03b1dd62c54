/*
 * Tells whether the delete database feature is enabled.
 */
namespace App.Core.DeleteDb
{
    public interface IDeleteDbFeatureFlag
    {
        bool IsEnabled { get; }
    }
}
