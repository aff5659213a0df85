namespace MiraLor.Controls.Dialogs.GoPremium.FunctionalitySupport
{
    /// <summary>
    /// Interface that describes the support of a certain functionality.
    /// </summary>
    public interface IFunctionalitySupport
    {
        /// <summary>
        /// A value indicating whether this functionality is supported if the use has an account.
        /// </summary>
        bool SupportsAccount { get; }

        /// <summary>
        /// A value indicating whether this functionality is supported if the use has TelreZo.
        /// </summary>
        bool SupportsTelreZo { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is monetization enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is monetization enabled; otherwise, <c>false</c>.
        /// </value>
        bool IsMonetizationEnabled { get; }

        /// <summary>
        /// Gets a value indicating whether this instance supports the AI Paraphraser.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports the AI Paraphraser; otherwise, <c>false</c>.
        /// </value>
        bool SupportsAIParaphraser { get; }

        /// <summary>
        /// Gets a value indicating whether this instance supports the translate.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports the translate; otherwise, <c>false</c>.
        /// </value>
        bool SupportsTranslate { get; }

        /// <summary>
        /// Gets a value indicating whether this instance supports the Convert.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports the Convert; otherwise, <c>false</c>.
        /// </value>
        bool SupportsConvert { get; }

        /// <summary>
        /// Gets a value indicating whether this instance supports the Convert Paid Engines.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports the Convert Paid Engines; otherwise, <c>false</c>.
        /// </value>
        bool SupportsConvertPaidEngines { get; }

        /// <summary>
        /// Gets a value indicating whether this instance supports the Convert to Pdf.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance supports the Convert to Pdf; otherwise, <c>false</c>.
        /// </value>
        bool SupportsConvertDocumentsToPdf { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is evrotrust supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is evrotrust supported; otherwise, <c>false</c>.
        /// </value>
        bool SupportsEvrotrust { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is forms supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is forms supported; otherwise, <c>false</c>.
        /// </value>
        bool SupportsForms { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is redact supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is redact supported; otherwise, <c>false</c>.
        /// </value>
        bool SupportsRedact { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is ocr supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is ocr supported; otherwise, <c>false</c>.
        /// </value>
        bool SupportsOCR { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is export to pdf supported.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is export to pdf supported; otherwise, <c>false</c>.
        /// </value>
        bool SupportsExportToPdf { get; }
    }
}
