/*
 * Reports whether a SQLiteException's result code is Full, meaning the disk is full.
 */
namespace SQLite.DatabaseAdapter
{
    public static class SQLiteExceptionExtensions
    {
        public static bool IsDiscIsFullBySqLite(this SQLiteException ex)
        {
            return ex.Result.Equals(SQLite3.Result.Full);
        }
    }
}
