/*
 * Declares which premium features are locked in this edition, picks the upgrade dialog a locked
 * feature shows, and builds the tip-of-the-day list. PdfExtraLockedFeatures adds to the shared
 * registration. Each feature id gets a title key, a message key, an image name and the related
 * features looked up through the injected IRelatedFeatures, plus optional continueOnCancel and
 * isUltimate flags. When a locked feature's view model has IsUltimate set and the application mode
 * allows a subscription upgrade, the dialog service opens the premium-to-ultimate upgrade dialog;
 * otherwise it falls back to the base dialog. PdfExtraTipsOfTheDay builds its numbered tip
 * factories on the first read of Tips and returns that same dictionary on every later read.
 */
namespace PDFEditorApp.LockedFeatures
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using Dialogs;
    using QuareFen.Windows;
    using MiraLor.Installations;
    using MiraLor.LockedFeatures;
    using MiraLor.BrivoVia;
    using MiraLor.Utils.Analytics;
    using PDFCommon;
    using PDFCommon.LockedFeatures;
    using PDFEditorApp.Dialogs.TipOfTheDay;
    using Action = System.Action;

    /// <summary>
    /// Adds this edition's locked features to those registered by PdfLockedFeatures. Each
    /// AddFeature call maps a feature id to a dialog title key, a message key, an image source name
    /// and the related features found for a lookup id. The lookup id usually equals the feature id,
    /// but several entries borrow another feature's related features.
    /// </summary>
    public class PdfExtraLockedFeatures : PdfLockedFeatures
    {
        /// <summary>
        /// Keys passed to AddFeature as dialog title and message keys. Several feature ids share
        /// one key, so their locked dialogs show the same title or text.
        /// </summary>
        private const string ConvertPdfExtraMsgKey = "PdfExtraConvertPremiumFeatureDialogMessage";
        private const string ConvertPdfExtraTitleKey = "ConvertPremiumFeatureDialogTitlePdfExtra";
        private const string EditPdfExtraMsgKey = "PdfExtraEditTextAndImagesPremiumFeatureDialogMessage";
        private const string PdfExtraSignDocMsgKey = "PdfExtraDigitalSignaturePremiumFeatureDialogMessage";
        private const string PdfExtraEditPagesMsgKey = "PdfExtraEditPagesPremiumFeatureDialogMessage";
        private const string PdfExtraProtectDocumentMsgKey = "PdfExtraProtectDocumentPremiumFeatureMessage";
        private const string PdfExtraChangeDocumentPropertiesMsgKey = "PdfExtraChangeDocumentProperiesPremiumFeatureDialogMessage";
        private const string PdfExtraUseBookmarksMsgKey = "PdfExtraUseBookmarksPremiumFeatureDialogMessage";
        private const string PdfExtraChangeAuthorMsgKey = "PdfExtraChangeAuthorgMessage";
        private const string PdfExtraPrintDocumentMsgKey = "PdfExtraPrintDocumentPremiumFeatureDialogMessage";
        private const string PdfExtraInsertOnlinePictureMsgKey = "PdfExtraInsertOnlinePicturePremiumFeatureDialogMessage";
        private const string QuickSignMsgKey = "PDFExtraQuickSignPremiumFeatureDialogMessage";
        private const string EditFormsTitleKey = "PdfExtraEditFormsPremiumFeatureDialogTitle";
        private const string EditFormsMsgKey = "PdfExtraEditFormsPremiumFeatureDialogMessage";
        /// <summary>
        /// Image source names passed as the image argument of AddFeature, shared by the entries
        /// that use the same picture.
        /// </summary>
        private const string EditFormsImageSource = "EditForms";
        private const string PdfExtraWatermarkImageSource = "PDFWatermark";
        private const string CreatePdfTitleKey = "CreatePdfPremiumFeatureDialogTitle";
        private const string CreatePdfMsgKey = "CreatePdfPremiumFeatureDialogMessage";
        private const string CreatePdfImageSource = "CreatePdf";
        private const string CompressMsgKey = "CompressPremiumFeatureDialogMessagePdfExtra";
        private const string CombineFilesMsgKey = "CombineFilesPremiumFeatureDialogMessage";
        /// <summary>
        /// Protected rather than private, so derived classes can register or show the Combine Files
        /// dialog with the same title and image.
        /// </summary>
        protected const string CombineFilesTitleKey = "CombineFilesPremiumFeatureDialogTitle";
        protected const string CombineFilesImageSource = "CombinePdf";

        private const string ConvertDocumentsToPdfTitleKey = "ConvertDocumentsToPdfPremiumFeatureDialogTitle";
        private const string ConvertDocumentsToPdfMsgKey = "ConvertDocumentsToPdfPremiumFeatureDialogMessage";
        private const string ConvertDocumentsToPdfImageSource = "CreatePdfFromOffice";
        private const string DeleteAllAnnotationsMsgKey = "DeleteAllAnnotationsPremiumFeatureDialogMessagePdfExtra";
        private const string FlattenMsgKey = "FlattenPremiumFeatureDialogMessagePdfExtra";

        /// <summary>
        /// Message key for the Translate entry. Its title key is passed as a literal in
        /// RegisterFeatures rather than through a constant.
        /// </summary>
        private const string TranslatePDFExtraMsgKey = "TranslatePDFExtraMsgKey";

        /// <summary>
        /// Hands relatedFeatures to the base class; RegisterFeatures reaches it through the
        /// inherited relatedFeatures member for every lookup.
        /// </summary>
        public PdfExtraLockedFeatures(IRelatedFeatures relatedFeatures)
            : base(relatedFeatures)
        {
        }

        /// <summary>
        /// Lists every feature locked in this edition, including the conversion targets, which all
        /// go through AddConvertFeature.
        /// </summary>
        protected override void RegisterFeatures()
        {
            // The base registration runs first, so the shared features exist before this edition
            // adds its own ids.
            base.RegisterFeatures();
            AddFeature("Sign Document", "DigitalSignaturePremiumFeatureDialogTitle", PdfExtraSignDocMsgKey, "PDFDigitalSignatures", relatedFeatures.GetRelatedFeatures("Sign Document"));
            AddFeature("Edit Pages", "EditPagesPremiumFeatureDialogTitle", PdfExtraEditPagesMsgKey, "PDFEditPages", relatedFeatures.GetRelatedFeatures("Edit Pages"));
            // Organize Pages is registered as a separate id but reuses the Edit Pages title,
            // message and image, and looks up the related features of "Edit Pages" instead of its
            // own.
            AddFeature("Organize Pages", "EditPagesPremiumFeatureDialogTitle", PdfExtraEditPagesMsgKey, "PDFEditPages", relatedFeatures.GetRelatedFeatures("Edit Pages"));
            // Clear Document Signature shows the same dialog as Sign Document but looks up related
            // features under its own id.
            AddFeature("Clear Document Signature", "DigitalSignaturePremiumFeatureDialogTitle", PdfExtraSignDocMsgKey, "PDFDigitalSignatures", relatedFeatures.GetRelatedFeatures("Clear Document Signature"));
            AddFeature("Protect Document", "ProtectDocumentPremiumFeatureDialogTitle", PdfExtraProtectDocumentMsgKey, "PDFProtect", relatedFeatures.GetRelatedFeatures("Protect Document"));
            AddFeature("Change Document Properties", "ChangeDocumentProperiesPremiumFeatureDialogTitle", PdfExtraChangeDocumentPropertiesMsgKey, "PDFChangeAuthor", relatedFeatures.GetRelatedFeatures("Change Document Properties"));
            AddFeature("Bookmarks", "UseBookmarksPremiumFeatureDialogTitle", PdfExtraUseBookmarksMsgKey, "PDFInsertBookmark", relatedFeatures.GetRelatedFeatures("Bookmarks"));
            AddFeature("Change Author", "ChangeAuthorTitle", PdfExtraChangeAuthorMsgKey, "PDFChangeAuthor", relatedFeatures.GetRelatedFeatures("Change Author"));
            AddFeature("Insert Online Picture", "InsertOnlinePicturePremiumFeatureDialogTitle", PdfExtraInsertOnlinePictureMsgKey, "PDFOnlinePicture", relatedFeatures.GetRelatedFeatures("Insert Online Picture"));
            // Conversion targets take the shared convert dialog. The list continues further down
            // with image, HTML, RTF, PowerPoint, text recognition and many more formats.
            AddConvertFeature("Export To Word");
            AddConvertFeature("Export To Excel");
            AddConvertFeature("Export To ePub");
            // The four editing ids (Edit Text, Edit Image, Edit PDF, Edit Link) share one title,
            // message and image, but each looks up related features under its own id.
            AddFeature("Edit Text", "EditTextAndImagesPremiumFeatureDialogTitle", EditPdfExtraMsgKey, "PDFEditTextImages", relatedFeatures.GetRelatedFeatures("Edit Text"));
            AddFeature("Edit Image", "EditTextAndImagesPremiumFeatureDialogTitle", EditPdfExtraMsgKey, "PDFEditTextImages", relatedFeatures.GetRelatedFeatures("Edit Image"));
            AddFeature("Edit PDF", "EditTextAndImagesPremiumFeatureDialogTitle", EditPdfExtraMsgKey, "PDFEditTextImages", relatedFeatures.GetRelatedFeatures("Edit PDF"));
            AddFeature("Edit Link", "EditTextAndImagesPremiumFeatureDialogTitle", EditPdfExtraMsgKey, "PDFEditTextImages", relatedFeatures.GetRelatedFeatures("Edit Link"));
            // Print and RemoveWatermark share the title, message, image and the related features
            // of "Print". They differ only in continueOnCancel, which is true for Print and false
            // for RemoveWatermark.
            AddFeature("Print", "PrintDocumentPremiumFeatureDialogTitle", PdfExtraPrintDocumentMsgKey, PdfExtraWatermarkImageSource, relatedFeatures.GetRelatedFeatures("Print"), continueOnCancel: true);
            AddFeature("RemoveWatermark", "PrintDocumentPremiumFeatureDialogTitle", PdfExtraPrintDocumentMsgKey, PdfExtraWatermarkImageSource, relatedFeatures.GetRelatedFeatures("Print"), continueOnCancel: false);
            AddFeature("Quick Sign", "QuickSignPremiumFeatureDialogTitle", QuickSignMsgKey, "QuickSignPremiumFeature", relatedFeatures.GetRelatedFeatures("Quick Sign"));
            // The four creation ids share the CreatePdf title, message and image, and each asks
            // for related features under its own id.
            AddFeature("Create Blank Document", CreatePdfTitleKey, CreatePdfMsgKey, CreatePdfImageSource, relatedFeatures.GetRelatedFeatures("Create Blank Document"));
            AddFeature("Create From Clipboard", CreatePdfTitleKey, CreatePdfMsgKey, CreatePdfImageSource, relatedFeatures.GetRelatedFeatures("Create From Clipboard"));
            AddFeature("Create From Image", CreatePdfTitleKey, CreatePdfMsgKey, CreatePdfImageSource, relatedFeatures.GetRelatedFeatures("Create From Image"));
            AddFeature("Create From Scanner", CreatePdfTitleKey, CreatePdfMsgKey, CreatePdfImageSource, relatedFeatures.GetRelatedFeatures("Create From Scanner"));
            AddFeature("Compress", "CompressPremiumFeatureDialogTitle", CompressMsgKey, "Compress", relatedFeatures.GetRelatedFeatures("Compress"));
            AddFeature("Combine Files", CombineFilesTitleKey, CombineFilesMsgKey, CombineFilesImageSource, relatedFeatures.GetRelatedFeatures("Combine Files"));
            // Registered with isUltimate true, like Forms, Translate and every AddConvertFeature
            // entry. PdfExtraLockedFeaturesDialogService checks IsUltimate on the feature view
            // model to choose the upgrade-to-ultimate dialog.
            AddFeature("Convert Documents To Pdf", ConvertDocumentsToPdfTitleKey, ConvertDocumentsToPdfMsgKey, ConvertDocumentsToPdfImageSource, relatedFeatures.GetRelatedFeatures("Convert Documents To Pdf"), continueOnCancel: false, isUltimate: true);
            AddFeature("Delete All Annotations", "DeleteAllAnnotationsPremiumFeatureDialogTitle", DeleteAllAnnotationsMsgKey, "DeleteAllAnnotations", relatedFeatures.GetRelatedFeatures("Delete All Annotations"));
            AddConvertFeature("Export To Image");
            AddFeature("Flatten", "FlattenPremiumFeatureDialogTitle", FlattenMsgKey, "PDFFlatten", relatedFeatures.GetRelatedFeatures("Flatten"));

            AddConvertFeature("Export to HTML");
            AddConvertFeature("Export to RTF");
            AddConvertFeature("Export to PowerPoint");
            AddConvertFeature("Recognize Text");
            // Crop and SetPageSize reuse the Edit Pages dialog and look up the related features of
            // "Edit Pages", like Organize Pages.
            AddFeature("Crop", "EditPagesPremiumFeatureDialogTitle", PdfExtraEditPagesMsgKey, "PDFEditPages", relatedFeatures.GetRelatedFeatures("Edit Pages"));
            AddFeature("SetPageSize", "EditPagesPremiumFeatureDialogTitle", PdfExtraEditPagesMsgKey, "PDFEditPages", relatedFeatures.GetRelatedFeatures("Edit Pages"));

            // Forms uses its own title, message and image constants and is flagged as ultimate.
            AddFeature("Forms", EditFormsTitleKey, EditFormsMsgKey, EditFormsImageSource, relatedFeatures.GetRelatedFeatures("Forms"), continueOnCancel: false, isUltimate: true);

            // Translate takes its title key as a literal and its message key from
            // TranslatePDFExtraMsgKey; it is flagged as ultimate.
            AddFeature("Translate", "TranslatePDFTitleKey", TranslatePDFExtraMsgKey, "TranslatePDFLockedFeature", relatedFeatures.GetRelatedFeatures("Translate"), continueOnCancel: false, isUltimate: true);

            // Further conversion targets, each registered with the shared convert dialog and the
            // ultimate flag through AddConvertFeature.
            AddConvertFeature("Export to PDF/A");
            AddConvertFeature("Export to AI");
            AddConvertFeature("Export to BMP");
            AddConvertFeature("Export to GIF");
            AddConvertFeature("Export to PPM");
            AddConvertFeature("Export to PSD");
            AddConvertFeature("Export to SVG");
            AddConvertFeature("Export to TIFF");
            AddConvertFeature("Export to WEBP");
            AddConvertFeature("Export to ODP");
            AddConvertFeature("Export to ODT");
            AddConvertFeature("Export to TXT");
            AddConvertFeature("Export to AZW3");
            AddConvertFeature("Export to FB2");
            AddConvertFeature("Export to ELRANEX");
        }

        /// <summary>
        /// Registers an export or conversion feature with the shared convert title, message and
        /// image, and the conversions' related features (those of "Export To Format", which the
        /// related-features list gives every export), and the flags are always false, true.
        /// </summary>
        private void AddConvertFeature(string feature)
        {
            AddFeature(feature, ConvertPdfExtraTitleKey, ConvertPdfExtraMsgKey, "PDFConvertDocument", relatedFeatures.GetRelatedFeatures("Export To Format"), continueOnCancel: false, isUltimate: true);
        }
    }

    /// <summary>
    /// Changes which dialog opens for a locked feature: ultimate features can go to an upgrade
    /// dialog, and every other case keeps the base behaviour.
    /// </summary>
    internal class PdfExtraLockedFeaturesDialogService : LockedFeaturesDialogService
    {
        public PdfExtraLockedFeaturesDialogService(ILockedFeatures lockedFeatures, IFeatureLocker featureLocker, ILockedFeatureDialogFactory lockedFeatureDialogFactory)
            : base(lockedFeatures, featureLocker, lockedFeatureDialogFactory)
        {
        }

        /// <summary>
        /// Checks the feature's IsUltimate flag and whether the application mode allows a
        /// subscription upgrade. When both hold, it shows the premium-to-ultimate dialog and
        /// returns a fixed result without calling the base. Otherwise it defers to the base dialog
        /// with the same arguments. For example, a view model with FeatureId "Translate" and
        /// IsUltimate true, in a mode that can upgrade, opens the upgrade dialog labelled "Premium
        /// Feature.Translate".
        /// </summary>
        protected override LockedFeatureDialogResult ShowLockedFeatureDialog(LockedFeatureViewModel featureViewModel, TriggeredBySource triggeredBy, Window parentWindow = null)
        {
            // Both conditions are needed. An ultimate feature in a mode that cannot upgrade falls
            // through to the ordinary locked-feature dialog.
            if (featureViewModel.IsUltimate && BrivoVia.Instance.ApplicationMode.CanUpgradeSubscription)
            {
                // A new PdfEditorDialogService is created per call. The label joins "Premium
                // Feature." with the feature id, and the GA4UserFlowData carries the same id
                // together with the trigger source. parentWindow is not passed on in this branch.
                new PdfEditorDialogService().ShowUpgradePremiumToUltimateDialog(
                    $"Premium Feature.{featureViewModel.FeatureId}",
                    new GA4UserFlowData(featureViewModel.FeatureId, triggeredBy));

                // Returns LockedFeatureDialogResult(true, false) whatever the user does in the
                // upgrade dialog; its meaning is defined by LockedFeatureDialogResult and its
                // callers.
                return new LockedFeatureDialogResult(true, false);
            }

            return base.ShowLockedFeatureDialog(featureViewModel, triggeredBy, parentWindow);
        }
    }

    /// <summary>
    /// Supplies the tip-of-the-day entries for this edition, each built from an image name, title
    /// key, tip text key, feature id and the related features of that id.
    /// </summary>
    public class PdfExtraTipsOfTheDay : MiraLor.Controls.Dialogs.TipOfTheDay.TipsOfTheDaysBase
    {
        /// <summary>
        /// Required dependency; the constructor rejects null, so the tip factories can call it
        /// without a check.
        /// </summary>
        private readonly IRelatedFeatures relatedFeatures;
        /// <summary>
        /// Cache for the tip factories. It stays null until Tips is first read, then holds the same
        /// dictionary for the object's lifetime.
        /// </summary>
        private Dictionary<int, Func<MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel>> tips;

        public PdfExtraTipsOfTheDay(IRelatedFeatures relatedFeatures)
        {
            // Throws ArgumentNullException at construction rather than later, when a tip is
            // created.
            this.relatedFeatures = relatedFeatures ?? throw new ArgumentNullException(nameof(relatedFeatures));
        }

        /// <summary>
        /// Builds the dictionary on the first read and returns the cached instance afterwards. Keys
        /// start at 1 and stay consecutive.
        /// </summary>
        public override Dictionary<int, Func<MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel>> Tips
        {
            get
            {
                if (tips == null)
                {
                    tips = new Dictionary<int, Func<MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel>>();

                    // The counter is pre-incremented for each tip, so the first key is 1. When the
                    // optional office suite tip is skipped, later tips move down one key instead
                    // of leaving a gap. With it, Bookmarks is key 9 and there are 16 tips; without
                    // it, Bookmarks is key 8 and there are 15.
                    var i = 0;

                    // Each entry is a factory. The view model is built and its related features
                    // are looked up only when the delegate is invoked, not when the dictionary is
                    // filled.
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "PDFEditTextImages", "EditTextAndImagesPremiumFeatureDialogTitle", 
                            "EditTextAndImagesTipOfTheDay", "Edit Text", relatedFeatures.GetRelatedFeatures("Edit Text"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "PDFEditPages", "EditPagesPremiumFeatureDialogTitle", "EditPagesTipOfTheDay", "Edit Pages", relatedFeatures.GetRelatedFeatures("Edit Pages"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "DriveStorage", "DriveStorageFeatureDialogTitle", "DriveStorageTipOfTheDay", 
                            "TelreZo", relatedFeatures.GetRelatedFeatures("TelreZo"));
                    // The Export To Format tip passes a trailing true to the view model
                    // constructor; the Convert Documents To Pdf tip does the same.
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "PDFConvertDocument", 
                            "ConvertPremiumFeatureDialogTitlePdfExtra", 
                            "PdfConvertDocumentTipOfTheDay", 
                            "Export To Format", 
                            relatedFeatures.GetRelatedFeatures("Export To Format"), 
                            true);
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "PDFOnlinePicture", 
                            "InsertOnlinePicturePremiumFeatureDialogTitle", 
                            "InsertOnlinePictureTipOfTheDay", 
                            "Insert Online Picture", 
                            relatedFeatures.GetRelatedFeatures("Insert Online Picture"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "PDFProtect", 
                            "ProtectDocumentPremiumFeatureDialogTitle", 
                            "PdfProtectDocumentTipOfTheDay", 
                            "Protect Document", 
                            relatedFeatures.GetRelatedFeatures("Protect Document"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "CreatePdf", 
                            "CreatePdfPremiumFeatureDialogTitle", 
                            "CreatePdfTipOfTheDay", 
                            "Create Blank Document", 
                            relatedFeatures.GetRelatedFeatures("Create Blank Document"));

                    // The office suite tip is added only when no office suite is found in the
                    // registry and the deployment is not a Microsoft Store one. The check runs
                    // once, when the dictionary is first built; because the dictionary is cached,
                    // later reads keep that first answer.
                    if (!new InstallationChecker(new MiraLor.Utils.QuarefenRegistries()).IsAnyOfficeSuiteInstalled() && !DeploymentTypeDetector.DeploymentType.IsMicrosoftStore())
                    {
                        // The office suite tip uses its own view model type and takes no related
                        // features.
                        tips[++i] = () => new DownloadOfficeSuiteTipOfTheDayViewModel();
                    }

                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "PDFInsertBookmark", 
                            "UseBookmarksPremiumFeatureDialogTitle", 
                            "InsertBookmarkTipOfTheDay", 
                            "Bookmarks", 
                            relatedFeatures.GetRelatedFeatures("Bookmarks"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "PDFDigitalSignatures", 
                            "DigitalSignaturePremiumFeatureDialogTitle", 
                            "DigitalSignaturesTipOfTheDay", 
                            "Sign Document", 
                            relatedFeatures.GetRelatedFeatures("Sign Document"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "Compress", 
                            "CompressPremiumFeatureDialogTitle", 
                            "CompressTipOfTheDay",
                            "Compress",
                            relatedFeatures.GetRelatedFeatures("Compress"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "CreatePdfFromOffice", 
                            "ConvertDocumentsToPdfPremiumFeatureDialogTitle", 
                            "ConvertDocumentsToPdfTipOfTheDay",
                            "Convert Documents To Pdf", relatedFeatures.GetRelatedFeatures("Convert Documents To Pdf"),
                            true);
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "CombinePdf",
                            "CombineFilesPremiumFeatureDialogTitle",
                            "CombineFilesTipOfTheDay",
                            "Combine Files", relatedFeatures.GetRelatedFeatures("Combine Files"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "DeleteAllAnnotations",
                            "DeleteAllAnnotationsPremiumFeatureDialogTitle",
                            "DeleteAllAnnotationsTipOfTheDay",
                            "Delete All Annotations", relatedFeatures.GetRelatedFeatures("Delete All Annotations"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "QuickSignPremiumFeature",
                            "QuickSignPremiumFeatureDialogTitle",
                            "QuickSignTipOfTheDay",
                            "Quick Sign",
                            relatedFeatures.GetRelatedFeatures("Quick Sign"));
                    tips[++i] = () =>
                        new MiraLor.Controls.Dialogs.TipOfTheDay.TipOfTheDayViewModel(
                            "PDFFlatten",
                            "FlattenPremiumFeatureDialogTitle",
                            "FlattenTipOfTheDay",
                            "Flatten",
                            relatedFeatures.GetRelatedFeatures("Flatten"));
                }

                // Every read returns the same dictionary instance, so callers share one set of
                // factories and keys.
                return tips;
            }
        }
    }
}
