using PDF;
using System;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls.SaveDocumentOperations
{
    /// <summary>
    /// A document op that will digitally sign a PDF.
    /// </summary>
    [SupportedOSPlatform("windows10.0.10240")]
    public class SignDocumentOperation : SaveDocumentOperation
    {
        #region Constructors

        public SignDocumentOperation(Page page, PrivateKey privateKey, SigningInfo signingInfo, bool certify = false)
            : base(page.Document, false)
        {
            Page = page;
            PrivateKey = privateKey;
            SigningInfo = signingInfo;
            Certify = certify;
        }

        #endregion

        #region Methods

        #region Sign specifc operations

        /// <summary>
        /// Perform save document operation to sign the document.
        /// </summary>
        /// <param name="document">The document to save.</param>
        /// <param name="path">The Uri of the resource to save.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progress">The progress object to use when reporting progress.</param>
        protected override async Task OnSaveAsync(Document document, string path, CancellationToken cancellationToken, IProgress<double> progress)
        {
            // The signature field is added to the given page before serializing, so the page's
            // annotation list includes the new field when it is written.
            SignatureFormField signatureField = document.Form.AddInvisibleSignatureField(Page);
            // Serializing after adding the field puts the page change into the document before the
            // signing call writes the file.
            Page.Serialize();

            // Certifying and approving differ only in the signing call used; every other step is
            // the same for both.
            if (Certify)
            {
                // The signing call writes the document to path itself, so this operation never
                // calls SaveAsync.
                await signatureField.CertifyAsync(PrivateKey, SigningInfo, path).AsTask(cancellationToken);
            }
            else
            {
                await signatureField.ApproveAsync(PrivateKey, SigningInfo, path).AsTask(cancellationToken);
            }
        }

        #endregion

        #endregion

        #region Properties

        private Page Page { get; set; }

        private PrivateKey PrivateKey { get; set; }

        private SigningInfo SigningInfo { get; set; }

        private bool Certify { get; set; }

        #endregion
    }
}
