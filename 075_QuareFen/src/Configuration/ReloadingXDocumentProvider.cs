namespace QuareFen.Configuration
{
    using System;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    public class ReloadingXDocumentProvider : IXDocumentProvider
    {
        private readonly IXDocumentLoader xDocumentLoader;
        private readonly string documentPath;
        private readonly TimeSpan reloadInterval;

        private volatile XDocument? lastLoadedXDocument;
        /// <summary>
        /// UTC ticks of the last claimed load, where 0 means never loaded. Accessed only through
        /// Interlocked, so 64-bit reads are not torn in 32-bit processes.
        /// </summary>
        private long lastDocumentLoadTimeTicks;

        public ReloadingXDocumentProvider(
            IXDocumentLoader xDocumentLoader,
            string documentPath,
            TimeSpan? reloadInterval = null)
        {
            this.xDocumentLoader = xDocumentLoader ?? throw new ArgumentNullException(nameof(xDocumentLoader));
            this.documentPath = documentPath ?? throw new ArgumentNullException(nameof(documentPath));
            // The reload interval defaults to one minute.
            this.reloadInterval = reloadInterval ?? TimeSpan.FromMinutes(1);
        }

        /// <summary>
        /// Gets the current XML document, loading or updating it as necessary.
        /// </summary>
        /// <remarks>The method loads the XML document from the configured source if it has not yet been
        /// loaded, or reloads it if the specified reload interval has elapsed since the last load. When multiple
        /// threads call the method simultaneously, only one thread performs the load or reload operation; others receive
        /// the most recently loaded document. This method is thread-safe.</remarks>
        /// <returns>An <see cref="XDocument"/> instance representing the latest loaded configuration document. The returned
        /// document reflects the most recent successful load operation.</returns>
        public XDocument? GetDocument()
        {
            long reload = this.reloadInterval.Ticks;
            // Sampled once, so every retry compares against the same moment. With the one-minute
            // default, a load claimed at tick T is reused up to T + 600,000,000 ticks.
            long now = DateTimeOffset.UtcNow.Ticks;
            long previousTicks;

            // A thread goes on to load only if its compare-exchange moved the timestamp from the
            // value it read. Losing threads loop, see the new timestamp and return the cached
            // document.
            do
            {
                previousTicks = Interlocked.Read(ref this.lastDocumentLoadTimeTicks);

                // Only a single thread is allowed to check and update the document during a reload interval.
                // If multiple threads race to call this method will make the first caller update the document and all others return the old document.
                if (now <= previousTicks + reload)
                {
                    return this.lastLoadedXDocument;
                }
            }
            while (previousTicks != Interlocked.CompareExchange(ref this.lastDocumentLoadTimeTicks, now, previousTicks));

            // When no other thread hit this condition, document obtained with load might not be updated (To speed up the performance).
            // But the need for the callers is to wait only for the first request to be performed, while all except the first can
            // return with already obtained document.
            // If the full reload must be awaited, the reload interval is suited to be increased instead.
            if (previousTicks == 0)
            {
                // The first load blocks this caller until the document is read. Threads that lose
                // the claim meanwhile return the current value, which is null until this load
                // finishes.
                this.UpdateXDocumentAsync().GetAwaiter().GetResult();
            }
            else
            {
                // Later reloads run in the background; callers keep getting the previous document
                // until the new one is stored.
                _ = this.UpdateXDocumentAsync();
            }

            return this.lastLoadedXDocument;
        }

        public bool FileExists() => File.Exists(this.documentPath);

        private async Task UpdateXDocumentAsync()
        {
            XDocument? newDocument = null;

            // Loading can take some time.
            // It is done in a separate Task and properly awaited.
            await Task.Run(() => this.xDocumentLoader.TryLoadDocument(this.documentPath, out newDocument)).ConfigureAwait(false);

            // A loaded document is stored and kept until the next successful reload; a failed
            // load leaves the previous document in place.
            if (newDocument != null)
            {
                Interlocked.Exchange(ref this.lastLoadedXDocument, newDocument);
            }
        }
    }
}
