/*
 * Registers SQLiteNetDatabaseConnectionFactory with Autofac as IDatabaseConnectionFactory; with
 * the default lifetime, each resolve makes a new factory.
 */
using Autofac;
using SQLite.DatabaseAdapter;

namespace SQLite.Infrastructure
{
    public static class SQLiteIoCConfig
    {
        public static void AddSQLiteRegistrations(ContainerBuilder builder)
        {
            builder.RegisterType<SQLiteNetDatabaseConnectionFactory>().As<IDatabaseConnectionFactory>();
        }
    }
}
