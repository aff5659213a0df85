/*
 * Reads typed settings from the appSettings section through ConfigurationManager and falls back to
 * each key's DefaultValue. Get<T> finds a deserializer for T in a static table keyed by type,
 * which holds entries for int, string and bool. GetEnum<TEnum> uses Enum.TryParse instead. A
 * missing setting, or one that fails to parse, returns the default instead of failing. Get throws
 * only when T has no registered deserializer.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Configuration.Serialization;

namespace OfficeSuite.Organizer.App.Configuration;

internal class AppConfig : IAppConfig
{
    /// <summary>
    /// Values are stored as object and cast back to IValueDeserializer&lt;T&gt; in Get, so each
    /// entry must implement that interface for its own key type.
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
        // Checked first, so an unsupported type raises a descriptive InvalidOperationException
        // instead of a KeyNotFoundException from the lookup below.
        VerifyDeserializerIsAvailable(typeof(T));

        T result = configKey.DefaultValue;
        var deserializer = (IValueDeserializer<T>)deserializerRegister[typeof(T)];

        string settingValue = ConfigurationManager.AppSettings[configKey.Key];

        if (settingValue is not null
            && deserializer.TryDeserialize(settingValue, out T deserialized))
        {
            result = deserialized;
        }

        return result;
    }

    public TEnum GetEnum<TEnum>(AppConfigKey<TEnum> configKey)
        where TEnum : struct, Enum
    {
        TEnum result = configKey.DefaultValue;

        string settingValue = ConfigurationManager.AppSettings[configKey.Key];

        // This Enum.TryParse overload is case-sensitive and also accepts numeric strings, even
        // ones that match no declared member.
        if (settingValue is not null
            && Enum.TryParse<TEnum>(settingValue, out var parsedValue))
        {
            result = parsedValue;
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
