using System;

namespace QuareFen.Configuration.LocalStorageSettings
{
    public class ImageData
    {
        public ImageData(string account, string uri, byte[] data, DateTime lastModifiedDate)
        {
            // Null checks apply only in the constructor; the property setters perform none.
            Account = account ?? throw new ArgumentNullException(nameof(account));
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            Data = data ?? throw new ArgumentNullException(nameof(data));
            LastModifiedDate = lastModifiedDate;
        }

        public string Account { get; set; }

        public string Uri { get; set; }

        // It is simpler to store the images (png or jpeg) as bytes and reuse the existing logic of the key / value service.
        public byte[] Data { get; set; }

        public DateTime LastModifiedDate { get; set; }
    }
}
