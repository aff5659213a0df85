/*
 * Reads typed values from the application's appSettings section through ConfigurationManager,
 * falling back to each key's DefaultValue. Get<T> looks up a deserializer for T in a static
 * type-keyed register and throws if T has none. GetEnum parses enum types directly with
 * Enum.TryParse.
 */
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Configuration.Serialization;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace OfficeSuite.Organizer.App.Configuration;

class AppConfig : IAppConfig
{
    /// <summary>
    /// Values are stored as object and cast back to IValueDeserializer&lt;T&gt; in Get, so the
    /// entry for a type must implement the interface for that same type. Only int, string and bool
    /// are registered.
    /// </summary>
    private static Dictionary<Type, object> deserializerRegister = new()
    {
        { typeof(int), new IntValueDeserializer() },
        { typeof(string), new StringValueDeserializer() },
        { typeof(bool), new BoolValueDeserializer() },
    };

    private static Dictionary<Type, object> serializerRegister = new()
    {
        { typeof(int), new IntValueSerializer() },
        { typeof(string), new StringValueSerializer() },
        { typeof(bool), new BoolValueSerializer() },
    };

    public T Get<T>(AppConfigKey<T> configKey)
    {
        // This runs before the dictionary lookup, so an unsupported T raises
        // InvalidOperationException with the type name rather than a KeyNotFoundException.
        VerifyDeserializerIsAvailable(typeof(T));

        T result = configKey.DefaultValue;

        var deserializer = (IValueDeserializer<T>)deserializerRegister[typeof(T)];
        // A key absent from appSettings yields null. Both that and a failed parse keep the
        // default, so Get never throws for bad or missing values.
        string rawValue = ConfigurationManager.AppSettings[configKey.Key];
        if (rawValue != null
            && deserializer.TryDeserialize(rawValue, out T value))
        {
            result = value;
        }

        return result;
    }

    public TEnum GetEnum<TEnum>(AppConfigKey<TEnum> configKey) 
        where TEnum : struct, Enum
    {
        TEnum result = configKey.DefaultValue;
        string rawValue = ConfigurationManager.AppSettings[configKey.Key];

        // Enum.TryParse accepts member names, numeric strings and comma-separated names, which are
        // combined with OR. It is case-sensitive, so a wrongly cased name falls back to the
        // default.
        if (rawValue != null && Enum.TryParse<TEnum>(rawValue, out var value))
        {
            result = value;
        }

        return result;
    }

    private void VerifySerializerIsAvailable(Type type)
    {
        if (!serializerRegister.ContainsKey(type))
        {
            throw new InvalidOperationException($"Serializer for type {type} is not available.");
        }
    }

    private void VerifyDeserializerIsAvailable(Type type)
    {
        if (!deserializerRegister.ContainsKey(type))
        {
            throw new InvalidOperationException($"Deserializer for type {type} is not available.");
        }
    }
}
