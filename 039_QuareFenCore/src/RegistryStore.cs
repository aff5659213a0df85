using System;
using Microsoft.Win32;

namespace QuareFen.Core
{
    /// <summary>
    /// Reads and writes single registry values; a missing key or value, a value of another kind or
    /// a denied access gives false instead of an exception.
    /// </summary>
    public static class RegistryStore
    {
        public static bool TryReadRegistry(RegistryHive hive, string keyPath, string valueName, out string value)
            => TryReadRegistry(hive, keyPath, valueName, out value, RegistryView.Default);

        public static bool TryReadRegistry(RegistryHive hive, string keyPath, string valueName, out string value, RegistryView view)
        {
            value = TryRead(hive, keyPath, valueName, view) as string;
            return value != null;
        }

        public static bool TryReadRegistry<T>(RegistryHive hive, string keyPath, string valueName, out T value)
        {
            object stored = TryRead(hive, keyPath, valueName);
            value = stored is T typed ? typed : default;
            return stored is T;
        }

        public static bool TryReadRegistry(RegistryHive hive, string keyPath, string valueName, out int value)
        {
            object stored = TryRead(hive, keyPath, valueName);
            value = stored is int number ? number : 0;
            return stored is int;
        }

        public static bool TryWriteRegistry(RegistryHive hive, string keyPath, string valueName, string value)
            => TryWrite(hive, keyPath, valueName, value, RegistryValueKind.String);

        public static bool TryWriteRegistry(RegistryHive hive, string keyPath, string valueName, int value)
            => TryWrite(hive, keyPath, valueName, value, RegistryValueKind.DWord);

        /// <summary>
        /// Stored as text, so the string reader reads it back.
        /// </summary>
        public static bool TryWriteRegistry(RegistryHive hive, string keyPath, string valueName, long value)
            => TryWriteRegistry(hive, keyPath, valueName, value.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public static bool TryWriteRegistry(RegistryHive hive, string keyPath, string valueName, bool value)
            => TryWriteRegistry(hive, keyPath, valueName, value.ToString());

        private static object TryRead(RegistryHive hive, string keyPath, string valueName, RegistryView view = RegistryView.Default)
        {
            try
            {
                using RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, view);
                using RegistryKey key = baseKey.OpenSubKey(keyPath);
                return key?.GetValue(valueName);
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is System.IO.IOException)
            {
                return null;
            }
        }

        private static bool TryWrite(RegistryHive hive, string keyPath, string valueName, object value, RegistryValueKind kind)
        {
            if (value == null)
            {
                return false;
            }

            try
            {
                using RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default);
                using RegistryKey key = baseKey.CreateSubKey(keyPath);
                key.SetValue(valueName, value, kind);
                return true;
            }
            catch (Exception e) when (e is System.Security.SecurityException || e is UnauthorizedAccessException || e is System.IO.IOException)
            {
                return false;
            }
        }
    }
}
