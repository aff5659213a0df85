using System;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace OfficeSuite.BrivoVia.Conversions;

/// <summary>
/// Maps an enum member to its wire string and back: the member's JsonStringEnumMemberName, else
/// its own name.
/// </summary>
public static class JsonValueConversions
{
    /// <summary>
    /// Throws a JsonException for a string that names no member.
    /// </summary>
    public static T StringToJsonEnum<T>(string value) where T : struct, Enum
    {
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
        {
            if (string.Equals(WireName(field), value, StringComparison.Ordinal))
                return (T)field.GetValue(null);
        }

        throw new JsonException($"'{value}' is not a value of {typeof(T).Name}");
    }

    public static string JsonEnumToString<T>(T value) where T : struct, Enum
    {
        FieldInfo field = typeof(T).GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
        return field != null ? WireName(field) : value.ToString();
    }

    private static string WireName(FieldInfo field)
    {
        return field.GetCustomAttribute<JsonStringEnumMemberNameAttribute>()?.Name ?? field.Name;
    }
}
