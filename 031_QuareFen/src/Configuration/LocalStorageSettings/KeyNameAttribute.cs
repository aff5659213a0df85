using System;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// <para>
    /// Instructs the settings source generator to use the passed name to lookup values from the backend storage (e.g. the registry or the JSON file).
    /// </para>
    /// </summary>
    /// <remarks>
    /// <para>
    /// The generated properties will use the property name as the cache key. The lookup key as specified by the attribute.
    /// </para>
    /// </remarks>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class KeyNameAttribute : Attribute
    {
        /// <param name="keyName">The name of the setting in the backend storage.</param>
        public KeyNameAttribute(string keyName)
        {
            // The cache key stays the property name; only the backend lookup uses this value, so
            // the two may differ.
            KeyName = keyName;
        }

        /// <summary>
        /// The name of the setting in the backend storage.
        /// </summary>
        public string KeyName { get; }
    }
}
