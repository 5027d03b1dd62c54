/*
 * Binds values by position or by name, then runs a non-query statement.
 */
namespace SQLite.DatabaseAdapter
{
	public interface IDatabaseCommand
	{
		void Bind(object val);
		void Bind(string name, object val);
		int ExecuteNonQuery();
	}
}
