/*
 * An exception type with only a parameterless constructor, so it carries no message or inner
 * exception.
 */
namespace MultifolderFeature.Sync.Exception
{
    public class SyncDataStoreNotFoundException : System.Exception
    {
        public SyncDataStoreNotFoundException()
        {
            
        }
    }
}
