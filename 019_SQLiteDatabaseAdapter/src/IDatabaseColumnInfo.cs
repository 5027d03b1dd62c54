/*
 * Describes one table column: its name and integer not-null flag.
 */
namespace SQLite.DatabaseAdapter
{
	public interface IDatabaseColumnInfo
	{
		string Name { get; set; }
		int NotNull { get; set; }
	}
}
