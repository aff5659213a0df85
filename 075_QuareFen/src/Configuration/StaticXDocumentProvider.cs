/*
 * Supplies an XML document that is loaded through the injected loader on the first call and then
 * reused; a failed load leaves the cached document null, so each later call tries to load again.
 */
namespace QuareFen.Configuration
{
    using System.IO;
    using System.Xml.Linq;

    public class StaticXDocumentProvider : IXDocumentProvider
    {
        private readonly IXDocumentLoader xDocumentLoader;

        private readonly string documentPath;

        private XDocument? document;

        public StaticXDocumentProvider(IXDocumentLoader xDocumentLoader, string documentPath)
        {
            this.xDocumentLoader = xDocumentLoader;
            this.documentPath = documentPath;
        }

        public XDocument? GetDocument()
        {
            if (document == null)
            {
                this.xDocumentLoader.TryLoadDocument(this.documentPath, out document);
            }

            return document;
        }

        /// <summary>
        /// Checks the file path directly, whether or not a load has succeeded.
        /// </summary>
        public bool FileExists() => File.Exists(documentPath);
    }
}
