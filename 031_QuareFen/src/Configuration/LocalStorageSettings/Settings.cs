using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// Base of every settings type the service can load. Keys come from GetKey with the property
    /// name, and values come from KeyValueSource, which the service assigns.
    /// </summary>
    public abstract class Settings : ISettings
    {

        /// <summary>
        /// Initializes a new Settings.
        /// </summary>
        protected Settings()
        {
            // The creating thread becomes the only one allowed to call GetProperty and
            // SetProperty.
            this.ownerThreadId = Environment.CurrentManagedThreadId;
        }

        /// <summary>
        /// Updates the value of a specified setting.
        /// </summary>
        protected void SetProperty<TType>(TType value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            this.VerifyAccess();
            // Only recorded in KeyValueSource. Write and ReadWriteAtomic store just the keys it
            // reports as dirty.
            this.KeyValueSource.SetValue(this.GetKey(propertyName), value);
        }

        /// <summary>
        /// Gets the current value of a specified setting.
        /// </summary>
        protected T GetProperty<T>([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            this.VerifyAccess();
            // A key absent from the source falls back to GetDefaultValue, which is called with the
            // property name rather than the key.
            if (!this.KeyValueSource.TryGetValue<T>(this.GetKey(propertyName), out T value))
            {
                value = this.GetDefaultValue<T>(propertyName);
            }

            return value;
        }

        /// <summary>
        /// Gets the keys of the settings.
        /// </summary>
        internal IReadOnlyCollection<Key> GetKeysInternal()
        {
            return this.GetKeys();
        }

        /// <summary>
        /// Gets the key of the setting with the specified name.
        /// </summary>
        protected abstract Key GetKey(string propertyName);

        /// <summary>
        /// Gets the keys of the settings.
        /// </summary>
        protected abstract IReadOnlyCollection<Key> GetKeys();

        protected abstract T GetDefaultValue<T>(string key);

        /// <summary>
        /// Verifies that this object can be accessed from the calling thread.
        /// </summary>
        protected void VerifyAccess() 
        {
            if (this.ownerThreadId != Environment.CurrentManagedThreadId)
            {
                throw new InvalidOperationException("The calling thread cannot access this object because a different thread owns it.");
            }
        }

        /// <summary>
        /// Null until Read or ReadWriteAtomic assigns it, so properties cannot be used before then.
        /// </summary>
        internal IValueSource KeyValueSource
        {
            set;
            get;
        }

        int ownerThreadId;
    }
}
