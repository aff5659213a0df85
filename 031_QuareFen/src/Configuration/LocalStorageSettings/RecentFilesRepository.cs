using System;
using System.Linq;
using QuareFen.Core.Contracts;
using QuareFen.LocalStorage;
using System.Collections.Generic;
using QuareFen.Threading;


namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// Reads and writes string values from the storage for recent data.
    /// </summary>
    public class RecentFilesRepository : IRecentFilesRepository, IDisposable
    {
        const string Data = nameof(Data);

        /// <summary>
        /// Each recent list is stored under the key (list name, account), so the three lists of one
        /// account never share a key.
        /// </summary>
        const string Local = nameof(Local);

        const string CloudRecent = nameof(CloudRecent);

        const string CloudFavorite = nameof(CloudFavorite);

        readonly KeyValueService keyValueService;
        private bool disposed;

        /// <summary>
        /// Initializes a new RecentFilesRepository.
        /// </summary>
        public RecentFilesRepository(string fileName, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory)
        {
            keyValueService = new KeyValueService(fileName, false, crossProcessEventHandlerFactory);
            // Removed again in Dispose before the store is disposed.
            keyValueService.KeysChanged += this.OnKeysChanged;
        }

        /// <summary>
        /// Occurs when the recent data has changed.
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// Gets the local recent string data.
        /// </summary>
        public string GetLocalRecentData(string account)
        {
            return GetData(Local, account);
        }

        /// <summary>
        /// Gets the cloud recent string for the specified account.
        /// </summary>
        public string GetCloudRecentData(string account)
        {
            return GetData(CloudRecent, account);
        }

        /// <summary>
        /// Gets the cloud favorite string for the specified account.
        /// </summary>
        public string GetCloudFavoriteData(string account)
        {
            return GetData(CloudFavorite, account);
        }
        

        /// <summary>
        /// Reads all three lists in one GetValues call. A missing key gives null for that list. A
        /// stored value that is not a string makes the cast throw InvalidCastException, whereas
        /// GetData returns null for it.
        /// </summary>
        public RecentData GetAllData(string account)
        {
            this.ThrowIfDisposed();
            var localRecent = new Key(Local, account);
            var cloudRecent = new Key(CloudRecent, account);
            var cloudFavorite = new Key(CloudFavorite, account);

            var values = this.keyValueService.GetValues(new[]
            {
                  localRecent
                , cloudRecent
                , cloudFavorite
            });

            values.TryGetValue(localRecent, out object localData);
            values.TryGetValue(cloudRecent, out object cloudRecentData);
            values.TryGetValue(cloudFavorite, out object cloudFavoriteData);

            return new RecentData((string)localData, (string)cloudRecentData, (string)cloudFavoriteData);

        }

        /// <summary>
        /// Sets the local recent string data.
        /// </summary>
        public void SaveLocalRecentData(string account, Action<RecentSettings> action)
        {
            this.SaveData(account, Local, action);
        }

        /// <summary>
        /// Sets the cloud recent string of a specified account.
        /// </summary>
        public void SaveCloudRecentData(string account, Action<RecentSettings> action) 
        {
            this.SaveData(account, CloudRecent, action);
        }

        /// <summary>
        /// Sets the cloud favorite string of a specified account.
        /// </summary>
        public void SaveCloudFavoriteData(string account, Action<RecentSettings>  action)
        {
            this.SaveData(account, CloudFavorite, action);
        }


        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call does nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    // Unhooked first so that this instance stops receiving store changes before
                    // the store goes away.
                    keyValueService.KeysChanged -= this.OnKeysChanged;
                    this.keyValueService.Dispose();
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Raised for a change to any key in the store, whatever the list or account. The args
        /// carry nothing, so subscribers must read the data again.
        /// </summary>
        void OnKeysChanged(object sender, KeyChangedEventArgs args)
        {
            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(RecentFilesRepository));
            }
        }

        private void SaveData(string account, string recentType, Action<RecentSettings> action)
        {
            this.ThrowIfDisposed();

            var key = new Key(recentType, account);

            //List of keys is used to lock them when we are saving their data. 
            //In our case, the key may not exist so the list is comprised only of the data key.
            var keys = new List<Key> { key };

            // The callback gets the stored values of the listed keys. The action sees the existing
            // JSON, or null when the key is absent. Whatever JsonData holds afterwards, null
            // included, is written back.
            this.keyValueService.SetValuesAtomic(keys, (keys, keyValueLookup) =>
            {
                var data = new RecentSettings();

                if (keyValueLookup.TryGetValue(key, out object lookupValue))
                {
                    data.JsonData = (string)keyValueLookup[key];
                }

                action(data);

                return new Dictionary<Key, object>() { { key, data.JsonData } };
            });
        }
        

        /// <summary>
        /// Returns null when the key is absent or holds a value that is not a string.
        /// </summary>
        private string GetData(string recentType, string account)
        {
            this.ThrowIfDisposed();

            var key = new Key(recentType, account);
            if (this.keyValueService.TryGetValue(key, out object value))
            {

                if (value is string data)
                {
                    return data;
                }
            }

            return null;
        }
    }
}
