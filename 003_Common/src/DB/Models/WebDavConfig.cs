using Common.DB.Models.BaseModels;

namespace Common.DB.Models
{
    /// <summary>
    /// The WebDAV drive of one account: its drive letter and whether its password is kept.
    /// </summary>
    public class WebDavConfig : BaseModel
    {
        public string DriveLetter { get; set; }
        public string Account { get; set; }
        public string Alias { get; set; }
        public bool SavePassword { get; set; }
    }
}
