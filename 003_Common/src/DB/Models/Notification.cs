using Common.DB.Models.BaseModels;

namespace Common.DB.Models
{
    /// <summary>
    /// A marketing message already shown, by the id the server gave it.
    /// </summary>
    public class Notification : BaseModel
    {
        public long NotificationId { get; set; }
    }
}
