using PDF;
using System;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls.SaveDocumentOperations
{
    /// <summary>
    /// A document op that will digitally timestmap the document.
    /// </summary>
    [SupportedOSPlatform("windows10.0.10240")]
    public class TimestampDocumentOperation : SaveDocumentOperation
    {
        #region Constructors

        public TimestampDocumentOperation(Page page, Uri timestampUri)
            : base(page.Document, false)
        {
            Page = page;
            TimstampUri = timestampUri;
        }

        #endregion

        #region Methods

        #region Timestamp specifc operations

        /// <summary>
        /// Perform save document operation to timestamp the document.
        /// </summary>
        /// <param name="document">The document to save.</param>
        /// <param name="path">The Uri of the resource to save.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progress">The progress object to use when reporting progress.</param>
        protected override async Task OnSaveAsync(Document document, string path, CancellationToken cancellationToken, IProgress<double> progress)
        {
            // An invisible signature field on Page holds the timestamp, the same way
            // SignDocumentOperation adds its field.
            Interactive.SignatureFormField signatureField = document.Form.AddInvisibleSignatureField(Page);
            // The page is serialized so that the new field is part of the document before the
            // timestamp call writes it.
            Page.Serialize();

            // No cancellation token is passed here, so the timestamp request cannot be cancelled
            // through cancellationToken.
            await signatureField.TimestampAsync(TimstampUri, path);
        }

        #endregion

        #endregion

        #region Properties

        private Page Page { get; set; }

        private Uri TimstampUri { get; set; }

        #endregion
    }
}
