/*
 * Converts contact birthdays between JSON and DateTime, keeping only the date part on read. It
 * writes the date back as yyyy-MM-dd text, or as null when there is none.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace App.Core.BackupAndRestore.Contacts.Common;

/// <summary>
/// Reads a contact's birthday as a calendar date: a date text such as "1990-05-17" (any time part
/// is dropped) or milliseconds since 1970-01-01 UTC. Null or empty text gives no birthday.
/// </summary>
public class ContactBirthdayDateTimeConverter : JsonConverter
{
    private const string DateFormat = "yyyy-MM-dd";

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(DateTime?) || objectType == typeof(DateTime);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.Null:
                return null;
            case JsonToken.Integer:
            case JsonToken.Float:
                // The milliseconds are read in UTC before the date is taken, so 0 and 86399999
                // both give 1970-01-01 in any local zone; a float is first rounded to whole
                // milliseconds.
                return DateTimeOffset.FromUnixTimeMilliseconds(Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture)).UtcDateTime.Date;
            case JsonToken.Date:
                // Json.NET may already have parsed the text as a date. An offset value keeps its
                // own calendar day, so "1990-05-17T00:00:00+02:00" gives 1990-05-17, not the UTC
                // 1990-05-16.
                return reader.Value is DateTimeOffset offset ? offset.Date : ((DateTime)reader.Value!).Date;
            case JsonToken.String:
                var text = (string)reader.Value!;
                if (string.IsNullOrWhiteSpace(text))
                {
                    return null;
                }

                // AllowWhiteSpaces lets padded text such as " 1990-05-17 " parse; text that is no
                // date throws a FormatException.
                return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces).Date;
            default:
                throw new JsonSerializationException($"Unexpected token {reader.TokenType} for a birthday.");
        }
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        // Anything that is not a DateTime, null included, is written as JSON null.
        if (value is DateTime birthday)
        {
            writer.WriteValue(birthday.ToString(DateFormat, CultureInfo.InvariantCulture));
        }
        else
        {
            writer.WriteNull();
        }
    }
}
