/*
 * Converts enum values to and from JSON strings, and passes the name mapping both ways to
 * JsonValueConversions. The lenient converter returns the enum's default for any non-string token,
 * and for any JsonException raised while reading, so bad values of these kinds do not fail the
 * enclosing object. The strict converter throws on non-string tokens.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Conversions;

public class LenientEnumConverter<T> : JsonConverter<T> where T : struct, Enum
{
    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        try 
        {
            if (reader.TokenType == JsonTokenType.String)
            {
                var stringValue = reader.GetString();
                return JsonValueConversions.StringToJsonEnum<T>(stringValue);
            }
            // Skip consumes the whole value, including a nested object or array, so the reader
            // stays where the serializer expects it.
            reader.Skip();
            return default;
        }
        catch (JsonException)
        {
            return default;
        }
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        var stringValue = JsonValueConversions.JsonEnumToString(value);
        writer.WriteStringValue(stringValue);
    }
}

public class SafeStringEnumConverter<T> : JsonConverter<T> where T : struct, Enum
{
    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.String)
        {
            var value = reader.GetString();
            return JsonValueConversions.StringToJsonEnum<T>(value);
        }

        // Null, numbers, objects and arrays all throw here.
        throw new JsonException($"Unexpected token type: {reader.TokenType}");
    }

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
    {
        var stringValue = JsonValueConversions.JsonEnumToString(value);
        writer.WriteStringValue(stringValue);
    }
}
