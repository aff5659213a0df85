/*
 * Describes a downloaded result by its file path, MIME type and license data, and deletes that
 * file when disposed or finalized.
 */
using System;
using System.IO;

namespace OnlineImageSearch
{
    /// <summary>
    /// Encapsulates information regarding a search result.
    /// This is used to remove temporary files after using the file.
    /// </summary>
    public sealed class ImageResult : IDisposable
    {
        internal ImageResult()
        {
        }

        public string Path { get; internal set; }

        public string MIME { get; internal set; }

        public string ContextLink { get; internal set; }

        public string LicenseLink { get; internal set; }

        public string LicenseAbbreviation { get; internal set; }

        private bool disposed;

        public void Dispose()
        {
            if (!disposed)
            {
                try
                {
                    // Any error from the delete, including a null Path, is swallowed and disposed
                    // is still set, so deletion is tried at most once.
                    File.Delete(Path);
                }
                catch
                {
                }
                finally
                {
                    disposed = true;
                }
            }
        }

        ~ImageResult()
        {
            Dispose();
        }
    }
}
