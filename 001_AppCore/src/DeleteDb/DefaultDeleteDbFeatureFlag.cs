/*
 * Feature flag implementation that keeps the delete-database feature switched off.
 */
namespace App.Core.DeleteDb
{
    public class DefaultDeleteDbFeatureFlag : IDeleteDbFeatureFlag
    {
        public bool IsEnabled => false;
    }
}
