/*
 * Runs the SQLite adapter against real database files in a folder made for each test instance and
 * deleted on Dispose. One test writes through a factory connection, both by raw command and by
 * Insert. It reads the rows back through LINQ, Count and table info, then reopens the file from
 * the shared pool under its lock. The other test shows that a read-write connection will not open
 * a missing file, and that a NOT NULL breach throws its own exception and writes no row.
 */
using SQLite;
using SQLite.DatabaseAdapter;
using Xunit;

namespace Pririnor.Tests.SQLiteDatabaseAdapter;

public class SQLiteAdapterTests : IDisposable
{
    public class Item
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [NotNull]
        public string Name { get; set; }
    }

    private readonly string _dir = Directory.CreateTempSubdirectory("sqlite-adapter").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    [Fact]
    public void Factory_connection_runs_commands_queries_and_reads_table_info()
    {
        var path = Path.Combine(_dir, "items.db");
        using (var connection = new SQLiteNetDatabaseConnectionFactory().CreateDatabaseAndReadWriteConnection(path))
        {
            connection.CreateTable<Item>();
            var command = connection.CreateCommand("INSERT INTO Item (Name) VALUES (?)", "first");
            Assert.Equal(1, command.ExecuteNonQuery());
            connection.Insert(new Item { Name = "second" });

            var names = connection.Table<Item>().Where(i => i.Name != "first").ToList().Select(i => i.Name);
            Assert.Equal(new[] { "second" }, names);
            Assert.Equal(2, connection.Table<Item>().Count());

            // NotNull comes back as an integer flag, so Name reports 1, and an unknown table gives
            // an empty list rather than an error.
            var columns = connection.GetTableInfo("Item").ToDictionary(c => c.Name, c => c.NotNull);
            Assert.Equal(new[] { "Id", "Name" }, columns.Keys.OrderBy(n => n));
            Assert.Equal(1, columns["Name"]);
            Assert.Empty(connection.GetTableInfo("Missing"));
        }

        // The pool opens the file only after the using block has disposed the first connection,
        // and the count of 2 shows that both writes reached the file.
        var pooled = SQLiteNetDatabaseConnectionPool.Shared.GetReadWriteConnectionWithLock(path);
        using (pooled.Lock())
        {
            Assert.Equal(2, pooled.ExecuteScalar<int>("SELECT COUNT(*) FROM Item"));
        }
    }

    [Fact]
    public void Read_write_connection_refuses_a_missing_file_and_constraint_errors_surface()
    {
        var factory = new SQLiteNetDatabaseConnectionFactory();
        var missing = Assert.Throws<SQLiteException>(() => factory.CreateReadWriteConnection(Path.Combine(_dir, "none.db")));
        Assert.False(missing.IsDiscIsFullBySqLite());

        using var connection = factory.CreateDefaultConnection(Path.Combine(_dir, "c.db"), TimeSpan.FromSeconds(1));
        connection.CreateTable<Item>();
        Assert.Throws<NotNullConstraintViolationException>(() => connection.Insert(new Item()));
        Assert.Equal(0, connection.Table<Item>().Count());
        connection.Close();
        Assert.False(connection.IsOpen);
    }
}
