/*
 * Adds typed get, set and remove of settings on top of the string conversion and encryption in
 * KeyValueServiceBase. Session settings live in an in-memory dictionary guarded by syncRoot, while
 * all others go as strings to storage methods a subclass implements. Encrypted string settings are
 * encrypted before conversion on write and decrypted after reading. A read that finds nothing or
 * fails conversion yields the definition's default value.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Configuration;

namespace OfficeSuite.Organizer.Core.Services
{
    public abstract class SettingsServiceBase : KeyValueServiceBase
    {
        /// <summary>
        /// Keyed by setting name and kept only for the lifetime of this instance.
        /// </summary>
        private readonly Dictionary<string, string> sessionSettingsMap = new Dictionary<string, string>();
        /// <summary>
        /// Protected so derived classes can take the same lock that guards the session map.
        /// </summary>
        protected readonly object syncRoot = new object();

        protected abstract bool TryReadValueFromStorage<T>(SettingDefinition<T> definition, out string stringValue);
        protected abstract void SaveValueToStorage<T>(SettingDefinition<T> definition, string stringValue);
        protected abstract void RemoveValueFromStorage<T>(SettingDefinition<T> definition);

        public SettingsServiceBase(ILogger logger) : base(logger)
        {
        }

        private bool TryGetValueFromSessionStorage(string name, out string stringValue)
        {
            bool result;
            lock (syncRoot)
            {
                result = sessionSettingsMap.TryGetValue(name, out stringValue);
            }

            return result;
        }

        private void SaveValueToSessionStorage(string name, string value)
        {
            lock (syncRoot)
            {
                // Adds a new name or overwrites the existing value.
                if (!sessionSettingsMap.ContainsKey(name))
                {
                    sessionSettingsMap.Add(name, value);
                    return;
                }

                sessionSettingsMap[name] = value;
            }
        }

        private void RemoveValueFromSessionStorage(string name)
        {
            lock (syncRoot)
            {
                if (sessionSettingsMap.ContainsKey(name))
                {
                    sessionSettingsMap.Remove(name);
                }
            }
        }

        public T GetValue<T>(SettingDefinition<T> definition)
        {
            T value = ReadValue(definition);
            // Decryption applies to whatever ReadValue returned, including the default value when
            // nothing was stored.
            if (definition.IsEncrypted && (typeof(T) == typeof(string)))
            {
                value = (T)(object)DecryptValue(value);
            }
            return value;
        }

        public void SetValue<T>(SettingDefinition<T> definition, T value)
        {
            // A null string becomes empty, so encryption, which calls ToString on the value, and
            // conversion both get a non-null input.
            if (typeof(T) == typeof(string) && value == null)
            {
                value = (T)(object)string.Empty;
            }
            if (definition.IsEncrypted && (typeof(T) == typeof(string)))
            {
                value = (T)(object)EncryptValue(value);
            }

            var stringValue = ValueToString(value);
            // Session settings never reach the subclass storage, and RemoveValue follows the same
            // split.
            if (definition.IsSession)
            {
                SaveValueToSessionStorage(definition.Name, stringValue);
            }
            else
            {
                SaveValueToStorage(definition, stringValue);
            }
        }

        protected T ReadValue<T>(SettingDefinition<T> definition)
        {
            T value = definition.DefaultValue;
            try
            {
                bool isValueRead;
                string stringValue;

                if (definition.IsSession)
                {
                    isValueRead = TryGetValueFromSessionStorage(definition.Name, out stringValue);
                }
                else
                {
                    isValueRead = TryReadValueFromStorage(definition, out stringValue);
                }

                if (isValueRead)
                {
                    // A conversion error is caught below and logged, leaving the default value in
                    // place.
                    value = StringToValue<T>(stringValue);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }

            return value;
        }

        public void RemoveValue<T>(SettingDefinition<T> definition)
        {
            if (definition.IsSession)
            {
                RemoveValueFromSessionStorage(definition.Name);
            }
            else
            {
                RemoveValueFromStorage(definition);
            }
        }
    }
}
