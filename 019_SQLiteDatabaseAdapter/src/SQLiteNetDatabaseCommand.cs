/*
 * Wraps a library SQLiteCommand behind IDatabaseCommand, passing binding and execution straight
 * through. Only code in this assembly can construct it or reach the wrapped command.
 */
namespace SQLite.DatabaseAdapter
{
    public class SQLiteNetDatabaseCommand : IDatabaseCommand
    {
        internal SQLiteCommand Instance { get; }

        internal SQLiteNetDatabaseCommand(SQLiteCommand instance)
        {
            Instance = instance;
        }

        public int ExecuteNonQuery()
        {
            return Instance.ExecuteNonQuery();
        }

        public void Bind(object val)
        {
            Instance.Bind(val);
        }

        public void Bind(string name, object val)
        {
            Instance.Bind(name, val);
        }
    }
}
