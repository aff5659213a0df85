using PDF;
using System;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls.SaveDocumentOperations
{
    /// <summary>
    /// A document op that will digitally sign the specified form field.
    /// </summary>
    [SupportedOSPlatform("windows10.0.10240")]
    public class SignFieldOperation : SaveDocumentOperation
    {
        #region Constructors

        /// <summary>
        /// The field must already belong to document; unlike SignDocumentOperation, this operation
        /// adds no field.
        /// </summary>
        public SignFieldOperation(Document document, SignatureFormField signatureField, PrivateKey privateKey, SigningInfo signingInfo, bool certify = false)
            : base(document, false)
        {
            Field = signatureField;
            PrivateKey = privateKey;
            SigningInfo = signingInfo;
            Certify = certify;
        }

        #endregion

        #region Methods

        #region Sign specifc operations

        /// <summary>
        /// Perform save document operation to sign the specified field.
        /// </summary>
        /// <param name="document">The document to save.</param>
        /// <param name="path">The Uri of the resource to save.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progress">The progress object to use when reporting progress.</param>
        protected override async Task OnSaveAsync(Document document, string path, CancellationToken cancellationToken, IProgress<double> progress)
        {
            // Certify selects a certification signature; otherwise the existing field receives an
            // approval signature.
            if (Certify)
            {
                // The signing call writes the output to path, so there is no separate save step.
                await Field.CertifyAsync(PrivateKey, SigningInfo, path).AsTask(cancellationToken);
            }
            else
            {
                await Field.ApproveAsync(PrivateKey, SigningInfo, path).AsTask(cancellationToken);
            }
        }

        #endregion

        #endregion

        #region Properties

        private SignatureFormField Field { get; set; }

        /// <summary>
        /// The private key used when signing the PDF. May be null if hardware signing.
        /// </summary>
        public PrivateKey PrivateKey { get; private set; }

        private SigningInfo SigningInfo { get; set; }

        private bool Certify { get; set; }

        #endregion
    }
}
