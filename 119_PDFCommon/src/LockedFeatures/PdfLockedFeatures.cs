/*
 * Registers each PDF premium feature with the base locked-features list. Each feature id is paired
 * with a title key, a message key, an image name and the related-feature entries that the injected
 * IRelatedFeatures returns for that id. Several features share one set of keys: the four exports
 * and RecognizeText use the convert keys, the three edit ids use the edit keys, and both signature
 * ids use the sign keys. Related entries are fetched while RegisterFeatures runs and passed to
 * AddFeature as values.
 */
using MiraLor.LockedFeatures;

namespace PDFCommon.LockedFeatures
{
    public class PdfLockedFeatures : LockedFeaturesBase
    {
        /// <summary>
        /// Each group holds a title key, a message key and an image name, passed to AddFeature in
        /// that order. Titles and images are protected for subclasses, but most message keys are
        /// private, so a subclass registering its own feature cannot reuse them by name.
        /// </summary>
        protected const string EditPagesTitleKey = "EditPagesPremiumFeatureDialogTitle";
        private const string EditPagesMsgKey = "EditPagesPremiumFeatureDialogMessage";
        protected const string EditPagesImageSource = "PDFEditPages";

        protected const string SignDocTitleKey = "DigitalSignaturePremiumFeatureDialogTitle";
        private const string SignDocMsgKey = "DigitalSignaturePremiumFeatureDialogMessage";
        protected const string SignDocImageSource = "PDFDigitalSignatures";

        private const string ConvertPdfTitleKey = "ConvertPdfAndOcrPremiumFeatureDialogTitle";
        private const string ConvertPdfMsgKey = "ConvertPdfPremiumFeatureDialogMessage";
        protected const string ConvertPdfImageSource = "PDFConvertDocument";

        protected const string EditPdfTitleKey = "EditTextAndImagesPremiumFeatureDialogTitle";
        private const string EditPdfMsgKey = "EditTextAndImagesPremiumFeatureDialogMessage";
        protected const string EditPdfImageSource = "PDFEditTextImages";

        /// <summary>
        /// ChangeAuthorImageSource and ChangeDocumentPropertiesImageSource hold the same string, so
        /// both features pass the same image name.
        /// </summary>
        protected const string ChangeAuthorImageSource = "PDFChangeAuthor";

        protected const string ChangeDocumentPropertiesTitleKey = "ChangeDocumentProperiesPremiumFeatureDialogTitle";
        private const string ChangeDocumentPropertiesMsgKey = "ChangeDocumentProperiesPremiumFeatureDialogMessage";
        protected const string ChangeDocumentPropertiesImageSource = "PDFChangeAuthor";

        private const string ProtectDocumentMsgKey = "PdfProtectDocumentPremiumFeatureMessage";
        protected const string ProtectDocumentImageSource = "PDFProtect";

        /// <summary>
        /// Used only by the Print and RemoveWatermark registrations.
        /// </summary>
        private const string PDFWatermarkImageSource = "PDFWatermark";
        protected const string PdfOnlinePictureSource = "PDFOnlinePicture";

        protected const string UseBookmarksTitleKey = "UseBookmarksPremiumFeatureDialogTitle";
        private const string UseBookmarksMsgKey = "UseBookmarksPremiumFeatureDialogMessage";
        protected const string UseBookmarksImageSource = "PDFInsertBookmark";

        private const string ChangeAuthorMsgKey = "PdfChangeAuthorgMessage";
        private const string PrintDocumentMsgKey = "PdfPrintDocumentPremiumFeatureDialogMessage";

        private const string InsertOnlinePictureMsgKey = "PdfInsertOnlinePicturePremiumFeatureDialogMessage";

        private const string AttachmentsTitleKey = "AttachmentsPremiumFeatureDialogTitle";
        private const string AttachmentsMsgKey = "AttachmentsPremiumFeatureDialogMessage";
        private const string AttachmentsImageSource = "AttachmentsPremiumFeatureImage";

        protected const string QuickSignTitleKey = "QuickSignPremiumFeatureDialogTitle";
        private const string QuickSignMsgKey = "QuickSignPremiumFeatureDialogMessage";
        protected const string QuickSignImageSource = "QuickSignPremiumFeature";

        protected const string CompressTitleKey = "CompressPremiumFeatureDialogTitle";
        private const string CompressMsgKey = "CompressPremiumFeatureDialogMessage";
        protected const string CompressImageSource = "Compress";

        protected const string DeleteAllAnnotationsTitleKey = "DeleteAllAnnotationsPremiumFeatureDialogTitle";
        private const string DeleteAllAnnotationsMsgKey = "DeleteAllAnnotationsPremiumFeatureDialogMessage";
        protected const string DeleteAllAnnotationsImageSource = "DeleteAllAnnotations";

        protected const string FlattenTitleKey = "FlattenPremiumFeatureDialogTitle";
        private const string FlattenMsgKey = "FlattenPremiumFeatureDialogMessage";
        protected const string FlattenImageSource = "PDFFlatten";

        /// <summary>
        /// Queried once for each AddFeature call in RegisterFeatures.
        /// </summary>
        protected readonly IRelatedFeatures relatedFeatures;

        public PdfLockedFeatures(IRelatedFeatures relatedFeatures)
        {
            this.relatedFeatures = relatedFeatures;
        }

        /// <summary>
        /// When the supplied IRelatedFeatures is a PdfRelatedFeatures, every id passed to
        /// GetRelatedFeatures here has a case in its switch. A new feature needs a matching case
        /// there, or registration throws ArgumentException.
        /// </summary>
        protected override void RegisterFeatures()
        {
            AddFeature("Sign Document", SignDocTitleKey, SignDocMsgKey, SignDocImageSource,
                relatedFeatures.GetRelatedFeatures("Sign Document"));

            // Clearing a signature registers the same title, message and image as signing, and
            // asks for related entries under its own id, which PdfRelatedFeatures maps to the same
            // list.
            AddFeature("Clear Document Signature", SignDocTitleKey, SignDocMsgKey, SignDocImageSource,
                relatedFeatures.GetRelatedFeatures("Clear Document Signature"));

            AddFeature("Edit Pages", EditPagesTitleKey, EditPagesMsgKey, EditPagesImageSource,
                relatedFeatures.GetRelatedFeatures("Edit Pages"));

            // Export ids must be spelled exactly as PdfFeatureLocker tests them, including the
            // lowercase "to" in "Export to PowerPoint"; otherwise the mode-based lock check falls
            // through to the base rule.
            AddFeature("Export To Word", ConvertPdfTitleKey, ConvertPdfMsgKey, ConvertPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Export To Word"));

            AddFeature("Export to PowerPoint", ConvertPdfTitleKey, ConvertPdfMsgKey, ConvertPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Export to PowerPoint"));

            AddFeature("Export To Excel", ConvertPdfTitleKey, ConvertPdfMsgKey, ConvertPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Export To Excel"));

            AddFeature("Export To ePub", ConvertPdfTitleKey, ConvertPdfMsgKey, ConvertPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Export To ePub"));

            AddFeature("Edit Text", EditPdfTitleKey, EditPdfMsgKey, EditPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Edit Text"));

            AddFeature("Edit Image", EditPdfTitleKey, EditPdfMsgKey, EditPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Edit Image"));

            AddFeature("Edit PDF", EditPdfTitleKey, EditPdfMsgKey, EditPdfImageSource,
                relatedFeatures.GetRelatedFeatures("Edit PDF"));

            // Change Author, Protect Document, Print and Insert Online Picture pass literal title
            // keys instead of constants.
            AddFeature("Change Author", "ChangeAuthorTitle", ChangeAuthorMsgKey, ChangeAuthorImageSource,
                relatedFeatures.GetRelatedFeatures("Change Author"));

            AddFeature("Change Document Properties", ChangeDocumentPropertiesTitleKey,
                ChangeDocumentPropertiesMsgKey, ChangeDocumentPropertiesImageSource,
                relatedFeatures.GetRelatedFeatures("Change Document Properties"));

            AddFeature("Protect Document", "ProtectDocumentPremiumFeatureDialogTitle", ProtectDocumentMsgKey,
                ProtectDocumentImageSource, relatedFeatures.GetRelatedFeatures("Protect Document"));

            // Only Print passes continueOnCancel: true, and its image is the watermark image name.
            AddFeature("Print", "PrintDocumentPremiumFeatureDialogTitle", PrintDocumentMsgKey,
                PDFWatermarkImageSource, relatedFeatures.GetRelatedFeatures("Print"), continueOnCancel: true);

            AddFeature("Insert Online Picture", "InsertOnlinePicturePremiumFeatureDialogTitle",
                InsertOnlinePictureMsgKey, PdfOnlinePictureSource,
                relatedFeatures.GetRelatedFeatures("Insert Online Picture"));

            // Bookmarks gets its own title, message and image, though PdfRelatedFeatures returns
            // the Protect Document list for it.
            AddFeature("Bookmarks", UseBookmarksTitleKey, UseBookmarksMsgKey, UseBookmarksImageSource,
                relatedFeatures.GetRelatedFeatures("Bookmarks"));

            AddFeature("Attachments", AttachmentsTitleKey, AttachmentsMsgKey, AttachmentsImageSource,
                relatedFeatures.GetRelatedFeatures("Attachments"));

            // RemoveWatermark reuses Print's title, message, image and related entries, but omits
            // continueOnCancel, so it keeps AddFeature's default for that flag.
            AddFeature("RemoveWatermark", "PrintDocumentPremiumFeatureDialogTitle", PrintDocumentMsgKey,
                PDFWatermarkImageSource,
                relatedFeatures.GetRelatedFeatures("Print"));

            AddFeature("Quick Sign", QuickSignTitleKey, QuickSignMsgKey, QuickSignImageSource,
                relatedFeatures.GetRelatedFeatures("Quick Sign"));

            AddFeature("Compress", CompressTitleKey, CompressMsgKey, CompressImageSource,
                relatedFeatures.GetRelatedFeatures("Compress"));

            AddFeature("Delete All Annotations", DeleteAllAnnotationsTitleKey, DeleteAllAnnotationsMsgKey,
                DeleteAllAnnotationsImageSource,
                relatedFeatures.GetRelatedFeatures("Delete All Annotations"));

            AddFeature("Flatten", FlattenTitleKey, FlattenMsgKey, FlattenImageSource,
                relatedFeatures.GetRelatedFeatures("Flatten"));

            // RecognizeText shares the convert keys and image with the export features, but its
            // related entries are requested under its own id.
            AddFeature("RecognizeText", ConvertPdfTitleKey, ConvertPdfMsgKey, ConvertPdfImageSource,
                relatedFeatures.GetRelatedFeatures("RecognizeText"));
        }
    }
}
