using OfficeSuite.Organizer.Configuration.Serialization;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace OfficeSuite.Organizer.Configuration
{
    /// <summary>
    /// Reads settings from the appSettings section of the application configuration file; any
    /// missing or unparsable value falls back to the key's default.
    /// </summary>
    internal class AppConfig : IAppConfig
    {
        #region Dependency register

        /// <summary>
        /// Register of available deserializers for specific data types.
        /// Pair: Type = value type to be deserialized by the implementation of a deserializer - presented by the boxed object value.
        /// </summary>
        private static Dictionary<Type, object> deserializerRegister = new Dictionary<Type, object>
        {
            { typeof(int), new IntValueDeserializer() },
            { typeof(string), new StringValueDeserializer() },
            { typeof(bool), new BoolValueDeserializer() },
        };

        /// <summary>
        /// Register of available serializers for specific data types.
        /// Pair: Type = value type to be serialized by the implementation of a serializer - presented by the boxed object value.
        /// </summary>
        private static Dictionary<Type, object> serializerRegister = new Dictionary<Type, object>
        {
            { typeof(int), new IntValueSerializer() },
            { typeof(string), new StringValueSerializer() },
            { typeof(bool), new BoolValueSerializer() },
        };

        #endregion

        #region IAppConfig interface implementation

        public T Get<T>(AppConfigKey<T> configKey)
        {
            // Checked first so an unsupported T throws InvalidOperationException instead of a
            // KeyNotFoundException from the register lookup below.
            VerifyDeserializerIsAvailable(typeof(T));

            T result = configKey.DefaultValue;

            object deserializerBoxed = deserializerRegister[typeof(T)];
            string configurationValue = ConfigurationManager.AppSettings[configKey.Key];

            // A missing key gives null and keeps the default; a failed deserialization also keeps
            // the default rather than throwing. The cast holds only while each register entry
            // implements the deserializer for its own key type.
            if (configurationValue != null && ((IValueDeserializer<T>)deserializerBoxed).TryDeserialize(configurationValue, out T resultTemp))
            {
                result = resultTemp;
            }

            return result;
        }

        public TEnum GetEnum<TEnum>(AppConfigKey<TEnum> configKey)
            where TEnum : struct, Enum
        {
            TEnum result = configKey.DefaultValue;

            string configurationValue = ConfigurationManager.AppSettings[configKey.Key];

            // Enum.TryParse accepts member names (case-sensitive) and numeric strings, so "5"
            // parses even when no member has that value.
            if (configurationValue != null && Enum.TryParse(configurationValue, out TEnum resultTemp))
            {
                result = resultTemp;
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Verifies whether a Serializer for <paramref name="type"/> is available.
        /// </summary>
        /// <param name="type">Type to verify.</param>
        /// <exception cref="InvalidOperationException">Thrown when Serializer for <paramref name="type"/> is not available.</exception>
        private void VerifySerializerIsAvailable(Type type)
        {
            if (!serializerRegister.ContainsKey(type))
            {
                // Not called by Get or GetEnum, so a missing serializer does not affect reading.
                throw new InvalidOperationException($"Serializer for type {type} is not available.");
            }
        }

        /// <summary>
        /// Verifies whether a Deserializer for <paramref name="type"/> is available.
        /// </summary>
        /// <param name="type">Type to verify if deserializer is registered.</param>
        /// <exception cref="InvalidOperationException">Thrown when Deserializer for <paramref name="type"/> is not available.</exception>
        private void VerifyDeserializerIsAvailable(Type type)
        {
            if (!deserializerRegister.ContainsKey(type))
            {
                throw new InvalidOperationException($"Deserializer for type {type} is not available.");
            }
        }
    }
}
