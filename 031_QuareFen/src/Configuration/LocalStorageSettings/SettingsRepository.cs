using QuareFen.Core.Contracts;
using QuareFen.LocalStorage;
using QuareFen.Threading;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// Reads and writes Settings from the storage.
    /// </summary>
    public class SettingsRepository : ISettingsRepository, IDisposable
    {
        /// <summary>
        /// Initializes a new SettingsRepository.
        /// </summary>
        public SettingsRepository(string fileName, bool useMemoryCache, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory)
        {
            this.settingsService = new SettingsService(fileName, useMemoryCache, crossProcessEventHandlerFactory);
            // Only the name part is kept, e.g. a path ending in \data\settings.db gives
            // settings.db.
            this.FileName = Path.GetFileName(fileName);
        }

        /// <summary>
        /// Occurs when an error happens when writing to or reading from the storage.
        /// </summary>
        public event EventHandler<LocalStorageErrorEventArgs> Error
        {
            // Handlers are attached directly to the service, so the sender of every forwarded
            // event is the service, not this repository.
            add
            {
                this.settingsService.Error += value;
            }
            remove
            {
                this.settingsService.Error -= value;
            }
        }

        /// <summary>
        /// Occurs when the number of writes to the same key reached the threshold.
        /// </summary>
        public event EventHandler<IReadOnlyList<Key>> WriteThresholdReached
        {
            add
            {
                this.settingsService.WriteThresholdReached += value;
            }
            remove
            {
                this.settingsService.WriteThresholdReached -= value;
            }
        }

        /// <summary>
        /// Occurs when an error while processing key write statistics occurs.
        /// </summary>
        public event EventHandler<LocalStorageErrorEventArgs> KeyWriteStatisticsError
        {
            add
            {
                this.settingsService.KeyWriteStatisticsError += value;
            }
            remove
            {
                this.settingsService.KeyWriteStatisticsError -= value;
            }
        }

        /// <summary>
        /// Gets the name of the settings file excluding the path.
        /// </summary>
        public string FileName { get; }

        /// <summary>
        /// Subscribe to property changes.
        /// </summary>
        /// <param name="name">The category name.</param>
        /// <param name="keyNamesChangedAction">The action to call when the values of the category change.</param>
        /// <param name="observeOnSynchronizationContext">The synchronization context the action should be executed on.</param>
        /// <returns>An IDisposable to cancel the subscription.</returns>
        public IDisposable SubscribeForValueChanges(string name, Action<IEnumerable<string>> keyNamesChangedAction, SynchronizationContext observeOnSynchronizationContext = null)
        {
            // The name is matched against Key.Category. The action gets the names of the changed
            // keys in that category, and disposing the result removes the subscription.
            return this.settingsService.SubscribeForPropertiesChanged(name, keyNamesChangedAction, observeOnSynchronizationContext);
        }

        /// <summary>
        /// Loads the Settings using the default loading mode (Lazy).
        /// </summary>
        /// <typeparam name="TSettings">The type of the settigs to load.</typeparam>
        public TSettings Load<TSettings>(ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            return this.Load(settingsFactory, DataLoadingMode.Lazy);
        }

        /// <summary>
        /// Loads the Settings using the specified loading mode.
        /// </summary>
        /// <typeparam name="TSettings">The type of the settigs to load.</typeparam>
        public TSettings Load<TSettings>(ISettingsFactory<TSettings> settingsFactory, DataLoadingMode dataLoadingMode) where TSettings : ISettings
        {
            // Throws InvalidOperationException when the factory creates settings that do not
            // derive from Settings.
            return this.settingsService.Read(settingsFactory, dataLoadingMode);
        }

        /// <summary>
        /// Stores the specified Settings.
        /// </summary>
        /// <typeparam name="TSettings">The type of the settigs to store.</typeparam>
        public void Store<TSettings>(TSettings settings, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            // Writes only the keys set since the settings were loaded. Passing null settings
            // instead removes every key of the factory's settings.
            this.settingsService.Write(settings, settingsFactory);
        }

        /// <summary>
        /// Loads the Settings and provides them to the specified action for modification. If it succeeds then it stores the modified Settings.
        /// </summary>
        /// <typeparam name="TSettings">The type of the settigs to store.</typeparam>
        /// <param name="action">The action to call after loading the settings.</param>
        /// <param name="settingsFactory">The ISettingsFactory that constructs the Settings.</param>
        public void LoadAndStoreAtomic<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            // The settings' keys are passed to SetValuesAtomic for the whole update, and only the
            // keys the action sets are written.
            this.settingsService.ReadWriteAtomic(action, settingsFactory);
        }

        /// <summary>
        /// Loads the Settings using specified data loading mode and provides them to the specified action.
        /// After that it stores the Settings.
        /// </summary>
        public void LoadAndStore<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory, DataLoadingMode dataLoadingMode) where TSettings : ISettings
        {
            // Load, action and Store are separate calls, so nothing holds the keys in between. A
            // change made elsewhere in the meantime is overwritten for any key the action sets.
            var settings = this.Load(settingsFactory, dataLoadingMode);
            action(settings);
            this.Store(settings, settingsFactory);
        }

        /// <summary>
        /// Loads the Settings using the default data loading mode (Lazy) and provides them to the specified action.
        /// After that it stores the Settings.
        /// </summary>
        public void LoadAndStore<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            this.LoadAndStore(action, settingsFactory, DataLoadingMode.Lazy);
        }

        /// <summary>
        /// Sets a generic value for a specified key without creating a Settings for it.
        /// </summary>
        /// <typeparam name="T">The type of the value.</typeparam>
        public void StoreValue<T>(Key key, T value)
        {
            // Bypasses Settings, so there is no thread check and no default value. TryLoadValue
            // returns false with default(T) for a missing key.
            this.settingsService.SetValue(key, value);
        }

        /// <summary>
        /// Gets the value for a specified key without creating a Settings for it.
        /// </summary>
        /// <typeparam name="T">The expected type of the value.</typeparam>
        public bool TryLoadValue<T>(Key key, out T value)
        {
            return this.settingsService.TryGetValue(key, out value);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // After this, every load, store and subscribe call throws
                    // ObjectDisposedException from the service.
                    this.settingsService.Dispose();
                }

                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        readonly SettingsService settingsService;

        bool disposedValue;
    }
}
