/*
 * Holds one column's name and not-null flag; ToString prints only the name.
 */
namespace SQLite.DatabaseAdapter
{
	public class SQLiteNetDatabaseColumnInfo : IDatabaseColumnInfo
	{
		public int NotNull { get; set; }
		public string Name { get; set; }
		public override string ToString()
		{
			return Name;
		}
	}
}
