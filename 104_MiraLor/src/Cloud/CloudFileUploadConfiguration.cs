/*
 * Holds the settings for uploading files to the cloud, mainly thumbnail sizing. Default sets a
 * 1200-pixel large side and a 1200×1200 upload cap, and leaves ThumbnailMimeType null.
 */
using System.Drawing;

namespace MiraLor.Cloud
{
    /// <summary>
    /// Provide configuration for upload files to the cloud.
    /// </summary>
    public class CloudFileUploadConfiguration
    {
        public static CloudFileUploadConfiguration Default { get; } = new CloudFileUploadConfiguration
        {
            ThumbnailLargeSideSizePx = 1200,
            MaxThumbnailUploadSize = new Size(1200, 1200)
        };

        public int ThumbnailLargeSideSizePx { get; set; }

        public Size MaxThumbnailUploadSize { get; set; }

        public string ThumbnailMimeType { get; set; }
    }
}
