namespace Common.DB.Models.BaseModels
{
    /// <summary>
    /// A row that also carries the server's id (pid) of the item it stands for.
    /// </summary>
    public abstract class BasePidModel : BaseModel
    {
        public string Pid { get; set; }
    }
}
