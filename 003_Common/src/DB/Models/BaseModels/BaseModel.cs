using SQLite;

namespace Common.DB.Models.BaseModels
{
    /// <summary>
    /// A row of one of the app's tables, identified by its Id, which the database assigns on insert.
    /// </summary>
    public abstract class BaseModel
    {
        [PrimaryKey, AutoIncrement]
        public long Id { get; set; }
    }
}
