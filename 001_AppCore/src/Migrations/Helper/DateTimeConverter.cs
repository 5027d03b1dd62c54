namespace App.Core.Migrations.Helper
{
    /// <summary>
    /// Builds the SQL expression that turns a column holding a date-time as text ("2019-05-17 13:45:07"
    /// or "2019-05-17T13:45:07.1230000") into .NET ticks, fractional seconds included. NULL or text
    /// SQLite can't read as a date gives NULL.
    /// </summary>
    public class DateTimeConverter : IDateTimeConverter
    {
        /// <summary>
        /// Seconds from 0001-01-01 to the Unix epoch, where strftime('%s') counts from.
        /// </summary>
        private const long SecondsBeforeUnixEpoch = 62135596800;

        public Func<string, string> CreateDateTimeToTicksConverter()
        {
            return column => $"(CAST(strftime('%s', {column}) AS INTEGER) + {SecondsBeforeUnixEpoch}) * {TimeSpan.TicksPerSecond}" +
                             $" + CASE WHEN instr({column}, '.') > 0 THEN CAST(substr(substr({column}, instr({column}, '.') + 1) || '0000000', 1, 7) AS INTEGER) ELSE 0 END";
        }
    }
}
