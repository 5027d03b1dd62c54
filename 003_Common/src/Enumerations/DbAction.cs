/*
 * Database change kinds with fixed int values; None is 0.
 */
namespace Common.Enumerations
{
    public enum DbAction : int
    {
        None = 0,
        Update = 1,
        Delete = 2,
        Insert = 3,
        Error = 4
    }
}
