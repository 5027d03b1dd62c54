/*
 * A property bag pairing a reservation flag with an account id, a description and a sync folder
 * path.
 */
namespace Core.DB
{
    public class ReservedByUser
    {
        public bool IsReserved { get; set; }
        public string AccountId { get; set; }
        public string Description { get; set; }
        public string SyncFolderPath { get; set; }
    }
}
