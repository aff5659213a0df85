/*
 * Loads an XML file into an XDocument, reporting success through its return value and logging
 * problems instead of throwing them.
 */
namespace QuareFen.Configuration
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using QuareFen.Core.Contracts.Interfaces;

    public class XDocumentLoader : IXDocumentLoader
    {
        private readonly ILogger logger;

        public XDocumentLoader(ILogger logger)
        {
            this.logger = logger;
        }

        public bool TryLoadDocument(string documentPath, out XDocument? xDocument)
        {
            xDocument = null;

            bool isLoaded = false;

            // A missing file is logged at debug level and returns false before any parse is tried.
            if (!File.Exists(documentPath))
            {
                this.logger.LogDebug($"{nameof(XDocumentLoader)}: Document path not found: {documentPath}");
                return false;
            }

            try
            {
                xDocument = XDocument.Load(documentPath);
                isLoaded = true;
            }
            catch (FileNotFoundException)
            {
                // ok - file is not there, so not loaded
            }
            catch (Exception ex)
            {
                // Any other failure, such as malformed XML, is logged as an error; the output
                // stays null and the method returns false.
                this.logger.LogError($"{nameof(XDocumentLoader)}: Unexpected error while loading file: {documentPath}", ex);
            }

            return isLoaded;
        }
    }
}
