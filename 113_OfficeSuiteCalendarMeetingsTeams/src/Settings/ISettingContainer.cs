namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;

    /// <summary>
    /// App config container interface
    /// </summary>
    internal interface ISettingContainer : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the setting container is readonly or mutable
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Gets the list of user settings present in the container
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "public API")]
        IDictionary<string, Dictionary<Setting, SettingItem>> UserSettings { get; }

        /// <summary>
        /// Add item to app config
        /// </summary>
        /// <typeparam name="T">T</typeparam>
        /// <param name="item">item</param>
        /// <param name="value">value</param>
        void Add<T>(Setting item, T value);

        /// <summary>
        /// Get the item from app config
        /// </summary>
        /// <typeparam name="T">T</typeparam>
        /// <param name="item">item</param>
        /// <returns>type with generic type</returns>
        T Get<T>(Setting item);
        /// <summary>
        /// Reads a setting scoped to the user identified by oid, from the per-user entries kept in
        /// UserSettings rather than the container-wide values.
        /// </summary>
        T GetSettingForUser<T>(Setting item, string oid);

        /// <summary>
        /// Checks whether app config contains the item user did not specifies
        /// </summary>
        /// <param name="item">item</param>
        /// <returns>bool</returns>
        bool Contains(Setting item);
        /// <summary>
        /// Checks for a setting under the given user oid only; a container-wide entry for the same
        /// setting does not count as a match.
        /// </summary>
        bool ContainsSettingForUser(Setting setting, string oid);

        /// <summary>
        /// Loads complete app config
        /// </summary>
        void Load();

        /// <summary>
        /// Asynchronously Loads complete app config
        /// </summary>
        Task LoadAsync();
    }
}
