/*
 * Turns a serialized Android version-0 calendar backup into the common calendar model in two
 * steps: the text is parsed into the Android types through the JSON adapter, then the injected
 * mapper converts them.
 */
using App.Core.BackupAndRestore.Calendars.Android.V0;
using App.Core.BackupAndRestore.Calendars.Common;
using Common.Adapter;

namespace App.Core.BackupAndRestore.CalendarDeserializer.Android.V0
{
    public class AndroidCalendarsDeserializer : ICalendarsDeserializer
    {
        private readonly IJsonConvert _jsonConvert;
        private readonly IAndroidCalendarMapper _androidCalendarMapper;
        public AndroidCalendarsDeserializer(IJsonConvert jsonConvert, IAndroidCalendarMapper androidCalendarMapper)
        {
            _jsonConvert = jsonConvert;
            _androidCalendarMapper = androidCalendarMapper;
        }
        /// <summary>
        /// Whatever the parser returns, including null, goes to the mapper unchecked, and any
        /// exception from either step reaches the caller.
        /// </summary>
        public CommonCalendars DeserializeCalendars(string serializedCalendars)
        {
            var jsonCalendars = _jsonConvert.DeserializeObject<AndroidCalendars>(serializedCalendars);
            return _androidCalendarMapper.Map(jsonCalendars);
        }
    }
}
