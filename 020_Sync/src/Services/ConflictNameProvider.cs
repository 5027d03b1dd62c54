/*
 * Builds a conflict-copy name by prefixing the original with "conflict." and the injected clock's
 * time as yyyy-MM-dd HH-mm-ss plus an underscore.
 */
using Common.Adapter;

namespace Sync.Services
{
    public class ConflictNameProvider : IConflictNameProvider
    {
        private readonly IDateTimeFactory _dateTimeFactory;

        public ConflictNameProvider(IDateTimeFactory dateTimeFactory)
        {
            _dateTimeFactory = dateTimeFactory;
        }

        public string GetConflictingName(string name)
        {
            return $"conflict.{_dateTimeFactory.Now.Instance:yyyy-MM-dd HH-mm-ss}_{name}";
        }
    }
}
