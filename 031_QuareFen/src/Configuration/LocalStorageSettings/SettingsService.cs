/*
 * Loads and stores Settings objects through a KeyValueService and fans store change notifications
 * out to per-category subscribers. Read builds a Settings through a factory and attaches an eager
 * or lazy value source. Write pushes only dirty values back, or removes every declared key when
 * given null. ReadWriteAtomic runs the caller's edit inside the store's atomic update. Each
 * KeysChanged batch is grouped by category, counted by KeyWriteStatistics, which raises
 * WriteThresholdReached when a key reaches 100 writes within one minute, and then passed to that
 * category's subscribers. Store errors, subscriber exceptions and statistics errors all surface as
 * events on this service.
 */
using QuareFen.Core.Contracts;
using QuareFen.LocalStorage;
using QuareFen.Threading;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// Manages Settings read and write operations with in-memory caching and publishing of 
    /// setting change notifications.
    /// </summary>
    internal class SettingsService : IDisposable
    {
        /// <summary>
        /// A token to cancel an action subscription.
        /// </summary>
        sealed class UnsubscribeToken : IDisposable
        {
            /// <summary>
            /// Runs on every Dispose call. Here it removes one Subscription, and removing it a
            /// second time leaves the list as it is.
            /// </summary>
            readonly Action unsubscribeAction;

            /// <summary>
            /// Initializes a new UnsubscribeToken.
            /// </summary>
            public UnsubscribeToken(Action unsubscribeAction)
            {
                this.unsubscribeAction = unsubscribeAction;
            }

            public void Dispose()
            {
                this.unsubscribeAction();
            }
        }

        /// <summary>
        /// Binds one callback to an optional SynchronizationContext and to an error sink for
        /// exceptions the callback throws.
        /// </summary>
        sealed class Subscription
        {
            Action<IEnumerable<string>> action;
            SynchronizationContext synchronizationContext;
            readonly Action<Exception> onNotificationError;

            public Subscription(Action<IEnumerable<string>> action, SynchronizationContext synchronizationContext, Action<Exception> onNotificationError)
            {
                this.action = action;
                this.synchronizationContext = synchronizationContext;
                this.onNotificationError = onNotificationError;
            }

            /// <summary>
            /// Exceptions thrown by the subscriber are caught here, so a failing callback does not
            /// break the loop in NotifySubscribers when it runs synchronously. If
            /// onNotificationError is null, the exception is dropped.
            /// </summary>
            void InvokeNotificationAction(Action<IEnumerable<string>> action, IEnumerable<string> properties)
            {
                try
                {
                    action(properties);
                }
                catch (Exception ex)
                {
                    if (this.onNotificationError != null)
                    {
                        this.onNotificationError(ex);
                    }
                }
            }

            public void NotifySubscriber(IEnumerable<string> properties)
            {
                // With a context, the call is handed to PostAsync to run in that context. Without
                // one, it runs on the thread that raised the change.
                if (this.synchronizationContext != null)
                {
                    this.synchronizationContext.PostAsync(() => this.InvokeNotificationAction(this.action, properties));
                }
                else
                {
                    this.InvokeNotificationAction(this.action, properties);
                }
            }
        }

        /// <summary>
        /// Currently subscribed actions with thread-safe modification support.
        /// </summary>
        sealed class CategorySubscriptions
        {
            /// <summary>
            /// Replaced as a whole on each add or remove, so NotifySubscribers walks a fixed
            /// snapshot without taking a lock. Subscriptions added or removed during a notification
            /// do not affect the loop already running.
            /// </summary>
            ImmutableList<Subscription> subscriptions = ImmutableList<Subscription>.Empty;

            public UnsubscribeToken AddSubscription(Action<IEnumerable<string>> action, SynchronizationContext synchronizationContext, Action<Exception> onNotificationError)
            {
                var newSubscription = new Subscription(action, synchronizationContext, onNotificationError);
                // ImmutableInterlocked.Update may run the lambda more than once until its
                // compare-exchange succeeds, so the lambda only builds a new list.
                ImmutableInterlocked.Update(ref this.subscriptions, list => list.Add(newSubscription));

                // The token captures this exact Subscription instance. Subscription has no
                // equality override, so removal matches by reference, and subscribing the same
                // action twice gives two entries, each removed only by its own token.
                return new UnsubscribeToken(() => this.Unsubscribe(newSubscription));
            }

            public void NotifySubscribers(IEnumerable<string> propertyNamesChanged) 
            {
                // Volatile.Read takes the most recently published list as the snapshot to iterate.
                foreach (var subscriber in Volatile.Read(ref this.subscriptions))
                {
                    subscriber.NotifySubscriber(propertyNamesChanged);
                }
            }

            void Unsubscribe(Subscription subscription)
            {
                ImmutableInterlocked.Update(ref this.subscriptions, list => list.Remove(subscription));
            }
        }

        
       

        /// <summary>
        /// Provides key write statistics and notifies the clients when those statistics change.
        /// </summary>
        class KeyWriteStatistics
        {
            /// <summary>
            /// A key is reported once its count within the lookback window reaches this value.
            /// Because the check is &gt;=, the 100th write and every later write inside the window
            /// are reported.
            /// </summary>
            const int maxCountPerKey = 100;

            // The current implementation is based on ticks (100-nanosecond time intervals)
            //, a unit of time related to the system timer which is based on milliseconds,
            // with a granularity of 10 time intervals per millisecond, 10000 per second.
            // Thus 10000000 intervals equal one second, and 600000000 intervals equal one minute.
            const long lookbackTimeIntervalInTicks = TimeSpan.TicksPerMinute;

            // Sorts entries by Date.Ticks, starting with the smallest.
            // Its description consists of a key date.ticks and a value - a dictionary of <Key, int> pairs.
            SortedDictionary<long, Dictionary<Key, int>> ticksToKeysMap = new SortedDictionary<long, Dictionary<Key, int>>();

            // Keeps the count of keys over all existing description dictionaries.
            Dictionary<Key, int> keysToCountMap = new Dictionary<Key, int>();

            // The event is raised when the number of writes of any key exceeds the specified maximum per key.
            public event EventHandler<IReadOnlyList<Key>> WriteThresholdReached;
            
            public event EventHandler<LocalStorageErrorEventArgs> KeyWriteStatisticsError;

            /// <summary>
            /// Guards both maps. Add is the only public entry point and holds this lock for the
            /// whole update.
            /// </summary>
            object syncRoot = new();

            public void Add(IEnumerable<Key> keys)
            {
                lock (this.syncRoot)
                {
                    var utcNowTicks = DateTime.UtcNow.Ticks;
                    // Expired buckets are dropped before counting, so the threshold check only
                    // sees writes from the last minute plus this one.
                    this.RemoveExpiredEntries(utcNowTicks);
                    this.AddInternal(utcNowTicks, keys);
                }
            }

            void AddInternal(long ticks, IEnumerable<Key> keys)
            {
                // used to build a list of keys that exceed the write limit.
                List<Key> exceededMaximumKeys = null;

                foreach (var key in keys)
                {
                    try
                    {
                        // A second Add in the same tick reuses that tick's bucket and increments
                        // the key's count in it.
                        if (this.ticksToKeysMap.TryGetValue(ticks, out var ticksDictionary))
                        {
                            if (ticksDictionary.TryGetValue(key, out var keysCount))
                            {
                                ticksDictionary[key] = ++keysCount;
                            }
                            else
                            {
                                ticksDictionary[key] = 1;
                            }
                        }
                        else
                        {
                            this.ticksToKeysMap.Add(ticks, new Dictionary<Key, int> { { key, 1 } });
                        }

                        // Example: a key already has 99 writes in the window. This write raises
                        // the count to 100, which is >= 100, so the key is reported. A first write
                        // sets the count to 1 and skips the threshold check.
                        if (this.keysToCountMap.TryGetValue(key, out int result))
                        {
                            this.keysToCountMap[key] = ++result;

                            if (result >= maxCountPerKey)
                            {
                                if (exceededMaximumKeys == null) 
                                {
                                    exceededMaximumKeys = new List<Key>();
                                }

                                exceededMaximumKeys.Add(key);
                            }
                        }
                        else
                        {
                            this.keysToCountMap[key] = 1;
                        }

                        
                    }
                    catch (Exception exc) 
                    {
                        // An exception for one key is reported and the loop moves on to the
                        // remaining keys.
                        var handler = Volatile.Read(ref this.KeyWriteStatisticsError);
                        handler?.Invoke(this, new LocalStorageErrorEventArgs(exc));
                    }
                }

                // Raised at most once per Add, listing every key that reached the limit. It runs
                // while Add still holds syncRoot.
                if (exceededMaximumKeys != null && exceededMaximumKeys.Any())
                {
                    var handler = Volatile.Read(ref this.WriteThresholdReached);
                    handler?.Invoke(this, exceededMaximumKeys);
                }
            }

            void RemoveExpiredEntries(long ticks)
            {
                // Example: if now is T, a bucket at T - 600,000,001 is removed, and a bucket at T
                // - 600,000,000 is kept because of the >= break below.
                var lookBackFromTicks = ticks - lookbackTimeIntervalInTicks;

                // Expired entries are collected first, because removing from a SortedDictionary
                // while enumerating it would throw.
                var toBeRemoved = new List<KeyValuePair<long, Dictionary<Key, int>>>();

                foreach (var pair in this.ticksToKeysMap)
                {
                    if (pair.Key >= lookBackFromTicks)
                    {
                        break;
                    }

                    toBeRemoved.Add(pair);
                }

                foreach (var pair in toBeRemoved)
                {
                    try
                    {
                        this.ticksToKeysMap.Remove(pair.Key);

                        foreach (var keyValue in pair.Value)
                        {
                            // Subtracts this bucket's share from the key's running total. A key
                            // whose total drops to zero or below is removed, so the map holds only
                            // keys with live writes.
                            int keysCount = this.keysToCountMap[keyValue.Key] - keyValue.Value;

                            if (keysCount > 0)
                            {
                                this.keysToCountMap[keyValue.Key] = keysCount;
                            }
                            else
                            {
                                this.keysToCountMap.Remove(keyValue.Key);
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        var handler = Volatile.Read(ref this.KeyWriteStatisticsError);
                        handler?.Invoke(this, new LocalStorageErrorEventArgs(exc));
                    }
                }
            }
        }


        /// <summary>
        /// Volatile so that CheckDisposed on any thread sees a Dispose made on another thread.
        /// </summary>
        volatile bool disposedValue;
        readonly KeyValueService keyValueService;
        /// <summary>
        /// Maps a category name to its subscribers. Locking this dictionary serializes
        /// lookup-or-create, change dispatch and Clear on dispose.
        /// </summary>
        Dictionary<string, CategorySubscriptions> propertiesChangedActions = new Dictionary<string, CategorySubscriptions>();
        readonly KeyWriteStatistics keyWriteStatistics = new KeyWriteStatistics();

        /// <summary>
        /// Initializes a new SettingsService.
        /// </summary>
        internal SettingsService(string fileName, bool useMemoryCache, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory)
        {
            // Null and empty names both throw ArgumentNullException.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            this.keyValueService = new KeyValueService(fileName, useMemoryCache, crossProcessEventHandlerFactory);
            this.keyValueService.KeysChanged += this.KeyValueService_KeysChanged;
            this.keyValueService.Error += this.KeyValueService_Error;

            this.keyWriteStatistics.WriteThresholdReached += this.KeyWriteStatistics_WriteThresholdReached;
            this.keyWriteStatistics.KeyWriteStatisticsError += this.KeyWriteStatistics_KeyWriteStatisticsError;
        }

        /// <summary>
        /// Occurs when an error happens when writing to or reading from the storage.
        /// </summary>
        public event EventHandler<LocalStorageErrorEventArgs> Error;

        /// <summary>
        /// Occurs when storage exceeds the maximum number of key writes.
        /// </summary>
        public event EventHandler<IReadOnlyList<Key>> WriteThresholdReached;

        /// <summary>
        /// Occurs when an error happens with the key write statistics.
        /// </summary>
        public event EventHandler<LocalStorageErrorEventArgs> KeyWriteStatisticsError;

        void KeyWriteStatistics_WriteThresholdReached(object sender, IReadOnlyList<Key> e)
        {
            // The delegate is copied once, so a handler removed at the same moment cannot turn the
            // copy null between the check and the call.
            var handler = Volatile.Read(ref this.WriteThresholdReached);
            handler?.Invoke(this, e);
        }

        void KeyWriteStatistics_KeyWriteStatisticsError(object sender, LocalStorageErrorEventArgs e)
        {
            var handler = Volatile.Read(ref this.KeyWriteStatisticsError);
            handler?.Invoke(this, e);
        }


        /// <summary>
        /// Subscribe to a property category changes.
        /// </summary>
        /// <param name="name">The category name.</param>
        /// <param name="action">The action to call when the properties change.</param>
        /// <param name="synchronizationContext">The synchronization context the event handler is posted on.</param>
        /// <returns>An IDisposable to cancel the subscription.</returns>
        public IDisposable SubscribeForPropertiesChanged(string name, Action<IEnumerable<string>> action, SynchronizationContext synchronizationContext)
        {
            this.CheckDisposed();

            CategorySubscriptions subscriptions;
            // A category entry is created on its first subscription and is dropped only by Clear
            // in Dispose.
            lock (this.propertiesChangedActions)
            {
                if (!this.propertiesChangedActions.TryGetValue(name, out subscriptions))
                {
                    this.propertiesChangedActions.Add(name, subscriptions = new CategorySubscriptions());
                }
            }
            
            // Added outside the dictionary lock, because CategorySubscriptions handles concurrent
            // changes itself. Exceptions from the subscriber's callback are raised as Error.
            return subscriptions.AddSubscription(action, synchronizationContext, this.OnErrorHasOccurred);
        }

        /// <summary>
        /// Loads the Settings and provides them to the specified action for modification. If it succeeds then it stores the modified Settings.
        /// </summary>
        /// <typeparam name="TSettings">The type of the settigs to store.</typeparam>
        /// <param name="action">The action to call after loading the settings.</param>
        /// <param name="settingsFactory">The ISettingsFactory that constructs the Settings.</param>
        public void ReadWriteAtomic<TSettings>(Action<TSettings> action, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            this.CheckDisposed();

            var settings = settingsFactory.CreateSettings();
            // Throws InvalidOperationException unless the factory returns a subclass of Settings.
            var settingsBase = this.GetSettingsOrThrow(settings);

            // The store locks every key the settings declare and passes in their current values.
            // The settings object reads and writes through an eager source over that lookup, and
            // only the values the action set are returned to be stored.
            this.keyValueService.SetValuesAtomic(settingsBase.GetKeysInternal(), (keys, keyValueLookup) =>
            {                
                settingsBase.KeyValueSource = new EagerLoadedSettingsValueSource(keyValueLookup);
                action(settings);

                return settingsBase.KeyValueSource.GetDirtyKeyValues();
            });
        }

        /// <summary>
        /// Loads the settings.
        /// </summary>
        public TSettings Read<TSettings>(ISettingsFactory<TSettings> settingsFactory, DataLoadingMode dataLoadingMode) where TSettings : ISettings
        {
            this.CheckDisposed();

            var settings = settingsFactory.CreateSettings();
            var settingsBase = this.GetSettingsOrThrow(settings);

            // Eager reads every declared key now in one GetValues call. Any other mode gives a
            // lazy source holding a reference to this service.
            if (dataLoadingMode == DataLoadingMode.Eager)
            {
                settingsBase.KeyValueSource = this.CreateEagerLoadedKeyValueSource(settingsBase);
            }
            else
            {
                settingsBase.KeyValueSource = this.CreateLazyLoadedKeyValueSource(settingsBase);
            }            

            return settings;
        }

        public void Write<TSettings>(TSettings settings, ISettingsFactory<TSettings> settingsFactory) where TSettings : ISettings
        {
            this.CheckDisposed();

            // A non-null settings object must already have a KeyValueSource, as Read sets it. Only
            // keys changed through SetValue are written, and nothing is written when there are
            // none.
            if (settings != null)
            {
                var settingsBase = this.GetSettingsOrThrow(settings);
                var keyValues = settingsBase.KeyValueSource.GetDirtyKeyValues();                

                if (keyValues != null && keyValues.Any())
                {
                    this.keyValueService.SetValues(keyValues);
                }
            }
            else
            {
                // For null, a fresh instance from the factory supplies the key list, and all those
                // keys are removed from the store. Later GetProperty calls then fall back to
                // GetDefaultValue.
                var emptySettings = settingsFactory.CreateSettings();
                var emptySettingsBase = this.GetSettingsOrThrow(emptySettings);
                this.keyValueService.RemoveKeys(emptySettingsBase.GetKeysInternal());
            }
        }

        public void SetValue<T>(Key key, T value)
        {
            this.CheckDisposed();

            this.keyValueService.SetValue(key, value);
        }

        public bool TryGetValue<T>(Key key, out T value)
        {
            this.CheckDisposed();

            // On a miss the out value is default(T) and the result is false. On a hit the stored
            // object is passed through TypeConverter.ConvertValue.
            bool valueIsSet = this.keyValueService.TryGetValue(key, out object internalValue);
            value = default(T);

            if (valueIsSet)
            {
                value = TypeConverter.ConvertValue<T>(internalValue);
            }

            return valueIsSet;
        }

        void KeyValueService_KeysChanged(object sender, KeyChangedEventArgs e)
        {
            // Collected under the lock and invoked after it is released, so synchronous subscriber
            // callbacks do not run while propertiesChangedActions is locked.
            var notify = new List<(CategorySubscriptions, IEnumerable<string>)>();

            lock (this.propertiesChangedActions)
            {
                // Example: keys (A,x), (A,y), (B,z) form groups A:[x,y] and B:[z]. All three keys
                // are counted in the statistics, and A's subscribers receive ["x","y"] even if B
                // has no subscribers.
                var keysToChange = e.Keys.GroupBy(k => k.Category);

                foreach (var changedSetting in keysToChange)
                {
                    this.keyWriteStatistics.Add(changedSetting);

                    if (this.propertiesChangedActions.TryGetValue(changedSetting.Key, out var subscriptions))
                    {
                        // ToArray fixes the names now rather than re-running the deferred Select
                        // when a subscriber enumerates it, possibly on another thread.
                        notify.Add((subscriptions, changedSetting.Select(c => c.Name).ToArray()));
                    }
                }
            }

            foreach (var (subscription, changedNames) in notify)
            {
                subscription.NotifySubscribers(changedNames);
            }
        }

        void OnErrorHasOccurred(Exception ex)
        {
            this.OnErrorHasOccurred(new LocalStorageErrorEventArgs(ex));
        }

        void OnErrorHasOccurred(LocalStorageErrorEventArgs eventArgs)
        {
            // Errors from the store and from subscriber callbacks both end up here.
            var handler = Volatile.Read(ref this.Error);
            handler?.Invoke(this, eventArgs);
        }

        void KeyValueService_Error(object sender, LocalStorageErrorEventArgs e)
        {
            this.OnErrorHasOccurred(e);
        }

        IValueSource CreateEagerLoadedKeyValueSource(Settings settings)
        {
            var keyValues = this.keyValueService.GetValues(settings.GetKeysInternal());
            return new EagerLoadedSettingsValueSource(keyValues);
        }

        IValueSource CreateLazyLoadedKeyValueSource(Settings settings)
        {
            return new LazyLoadedSettingsValueSource(this);
        }

        Settings GetSettingsOrThrow<TSystemSettings>(TSystemSettings setting) where TSystemSettings : ISettings
        {
            // Settings supplies GetKeysInternal and KeyValueSource, which an object that only
            // implements ISettings does not provide.
            if (!(setting is Settings settings))
            {
                throw new InvalidOperationException($"settings must inherit {nameof(Settings)}.");
            }

            return settings;
        }

        void CheckDisposed()
        {
            if (this.disposedValue)
            {
                throw new ObjectDisposedException(this.GetType().Name);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Existing UnsubscribeTokens still hold their CategorySubscriptions, so
                    // disposing them after this only changes lists that are no longer reachable.
                    lock (this.propertiesChangedActions)
                    {
                        this.propertiesChangedActions.Clear();
                    }

                    this.keyValueService.Dispose();
                }

                // Set in both the disposing and non-disposing paths, so every public member after
                // this throws ObjectDisposedException.
                this.disposedValue = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
