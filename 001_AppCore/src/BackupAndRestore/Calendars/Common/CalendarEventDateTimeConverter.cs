using System;
using System.Globalization;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Calendars.Common;

/// <summary>
/// Reads the start and end of a mobile calendar event as a UTC DateTime: an ISO 8601 text (without
/// an offset it counts as UTC) or a number of milliseconds since 1970-01-01 UTC. Writes ISO 8601
/// in UTC.
/// </summary>
public class CalendarEventDateTimeConverter : JsonConverter
{
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.Null:
                return objectType == typeof(DateTime) ? DateTime.MinValue : null;
            case JsonToken.Integer:
            case JsonToken.Float:
                return DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture)).UtcDateTime;
            case JsonToken.Date:
                return reader.Value is DateTimeOffset offset ? offset.UtcDateTime : ToUtc((DateTime)reader.Value!);
            case JsonToken.String:
                return DateTime.Parse((string)reader.Value!, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            default:
                throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a calendar date.");
        }
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        writer.WriteValue(ToUtc((DateTime)value!).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
    }

    private static DateTime ToUtc(DateTime dateTime)
    {
        return dateTime.Kind == DateTimeKind.Unspecified
            ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc)
            : dateTime.ToUniversalTime();
    }
}
