using Common.DB.Models.BaseModels;

namespace Common.DB.Models
{
    /// <summary>
    /// A crypt container created locally whose local member is not stored yet, by its luid.
    /// </summary>
    public class CryptContainer : BaseModel
    {
        public string Luid { get; set; }

        public CryptContainer Clone() => (CryptContainer)MemberwiseClone();
    }
}
