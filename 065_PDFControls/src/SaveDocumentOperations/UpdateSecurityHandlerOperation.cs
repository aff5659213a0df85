using PDF;
using System;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls.SaveDocumentOperations
{
    /// <summary>
    /// A document op that will update the securty handler as it saves the document.
    /// </summary>
    [SupportedOSPlatform("windows10.0.10240")]
    public class UpdateSecurityHandlerOperation : SaveDocumentOperation
    {
        #region Constants

        #endregion

        #region Variables

        private SecuritySettings settings;

        #endregion

        #region Constructors

        /// <summary>
        /// With this constructor settings stays at its default, so both passwords are null and
        /// CreateSecurityHandler returns a handler without passwords.
        /// </summary>
        public UpdateSecurityHandlerOperation(Document document)
            : base(document, false)
        {
        }

        public UpdateSecurityHandlerOperation(Document document, SecuritySettings settings)
            : base(document, false)
        {
            this.settings = settings;
        }

        #endregion

        #region Methods

        #region Save Document

        /// <summary>
        /// Perform save document operation to update the security handler for the document.
        /// </summary>
        /// <param name="document">The document to save.</param>
        /// <param name="path">The Uri of the resource to save.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <param name="progress">The progress object to use when reporting progress.</param>
        protected override async Task OnSaveAsync(Document document, string path, CancellationToken cancellationToken, IProgress<double> progress)
        {
            // The document is re-saved to path with a new security handler, which replaces its
            // current encryption settings.
            await document.SaveAsync(path, CreateSecurityHandler(document)).AsTask(cancellationToken, progress);
        }

        /// <summary>
        /// Create the security handler based on the settings in the operation.
        /// </summary>
        /// <param name="document">The PDF.Document that the handler will be for.</param>
        protected SecurityHandler CreateSecurityHandler(Document document)
        {
            // When neither password is set, the handler comes from
            // SecurityHandler.Create(document) and no standard password handler is built.
            if (string.IsNullOrEmpty(settings.UserPassword) && string.IsNullOrEmpty(settings.OwnerPassword))
            {
                return SecurityHandler.Create(document);
            }

            string ownerPassword = settings.OwnerPassword;
            // An empty owner password is replaced by the user password, so a document with only a
            // user password still has an owner password.
            if (string.IsNullOrEmpty(ownerPassword))
            {
                ownerPassword = settings.UserPassword;
            }

            // AES-256 uses a 256-bit key and every other method uses 128 bits; for example, Aes256
            // gives 256.
            int keyLength = settings.EncryptionMethod == CryptMethod.Aes256 ? 256 : 128;
            return StandardSecurityHandler.Create(document, settings.UserPassword, ownerPassword, settings.Permissions, settings.EncryptMetadata, settings.EncryptionMethod, keyLength);
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Holds the options CreateSecurityHandler reads. EncryptionMethod defaults to AES-256, but
    /// only when the explicit constructor runs.
    /// </summary>
    public struct SecuritySettings
    {
        public SecuritySettings()
        {
        }

        public int Permissions { readonly get; set; }

        public string UserPassword { readonly get; set; }

        public string OwnerPassword { readonly get; set; }

        public bool EncryptMetadata { readonly get; set; }

        public CryptMethod EncryptionMethod { readonly get; set; } = CryptMethod.Aes256;
    }
}
