/*
 * Keeps one image per account in a key/value file, splitting each image over three keys: bytes,
 * uri and last-modified time. All three keys use the account as their second part. GetImage reads
 * the three keys in one call and builds an ImageData only when all of them are present. SaveImage
 * writes them as a single batch. The repository owns its KeyValueService and releases it on
 * Dispose, and GetImage throws once the repository is disposed.
 */
using QuareFen.LocalStorage;
using System;
using System.Collections.Generic;

namespace QuareFen.Configuration.LocalStorageSettings
{
    public class ImageRepository : IImageRepository, IDisposable
    {
        private const string Data = "Data";

        private const string Uri = "Uri";

        private const string LastModified = "LastModified";

        private readonly KeyValueService keyValueService;

        private bool disposed;

        public ImageRepository(string fileName)
        {
            this.keyValueService = new KeyValueService(fileName, false);
        }

        public ImageData GetImage(string account)
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(nameof(ImageRepository));
            }

            Key dataKey = new(Data, account);
            Key uriKey = new(Uri, account);
            Key lastModified = new(LastModified, account);

            var values = this.keyValueService.GetValues(new[] { dataKey, uriKey, lastModified });
            // An ImageData is built only when all three keys are found, so a partly stored image
            // reads as absent (null) and not as an incomplete object.
            if (values.TryGetValue(dataKey, out var data) && values.TryGetValue(uriKey, out var uri) && values.TryGetValue(lastModified, out var lastModifiedValue))
            {
                // The stored value is cast to long and used as a tick count, and the resulting
                // date is always marked UTC.
                var lastModifiedDate = new DateTime((long)lastModifiedValue, DateTimeKind.Utc);

                return new ImageData(
                    account,
                    (string)uri,
                    (byte[])data,
                    lastModifiedDate);
            }

            return null;
        }

        public void SaveImage(ImageData data)
        {
            Key dataKey = new(Data, data.Account);
            Key uriKey = new(Uri, data.Account);
            Key lastModified = new(LastModified, data.Account);

            Dictionary<Key, object> cacheData = new()
            {
                { dataKey, data.Data },
                { uriKey, data.Uri },
                { lastModified, data.LastModifiedDate },
            };

            // KeyValueEnumerable yields the three pairs in the order of this key array, looking up
            // each value in cacheData.
            this.keyValueService.SetValues(new KeyValueEnumerable(
                new[] { dataKey, uriKey, lastModified }, cacheData));
        }

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            this.Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag turns a second Dispose into a no-op, so the KeyValueService is
            // released at most once and only on the Dispose() path.
            if (!this.disposed)
            {
                if (disposing)
                {
                    keyValueService.Dispose();
                }

                this.disposed = true;
            }
        }
    }
}
