/*
 * Registers the organizer's premium (locked) features with LockedFeaturesBase. Each feature pairs
 * an id with a dialog title key, a message key, an image name and the related-feature list that
 * the injected IRelatedFeatures returns for that same id. The resource keys are kept as constants
 * here. A few are internal so other code in the assembly can reuse the inboxes and online-picture
 * values.
 */
using MiraLor.LockedFeatures;

namespace OfficeSuite.Organizer.App.Commands
{
    public class OrganizerLockedFeatures : LockedFeaturesBase
    {
        const string AttachMailTitleKey = "AddMailAttachmentPremiumFeatureDialogTitle";
        const string AttachMailMsgKey = "AddMailAttachmentPremiumFeatureDialogMessage";
        /// <summary>
        /// Same image value as AddExistingAttachmentImageSource, so both dialogs show the same
        /// picture.
        /// </summary>
        const string AttachMailImageSource = "EmailsAsAttachments";

        const string AddMultipleAccountsTitleKey = "AddMultipleAccountsSignaturePremiumFeatureDialogTitle";
        const string AddMultipleAccountsMsgKey = "AddMultipleAccountsSignaturePremiumFeatureDialogMessage";
        const string AddMultipleAccountsImageSource = "MultipleAccounts";

        const string OpenEMLTitleKey = "OpenEMLPremiumFeatureDialogTitle";
        const string OpenEMLMsgKey = "OpenEMLPremiumFeatureDialogMessage";
        const string OpenEMLImageSource = "OpenEML";

        const string AddCustomSignatureTitleKey = "AddCustomSignaturePremiumFeatureDialogTitle";
        const string AddCustomSignatureMsgKey = "AddCustomSignaturePremiumFeatureDialogMessage";
        const string AddCustomSignatureImageSource = "CustomSignature";

        /// <summary>
        /// Internal so other classes in the assembly can open the same dialog title without
        /// repeating the literal.
        /// </summary>
        internal const string RearangeInboxesTitleKey = "RearangeInboxesPremiumFeatureDialogTitle";
        const string RearangeInboxesMsgKey = "RearangeInboxesPremiumFeatureDialogMessage";
        internal const string RearangeInboxesImageSource = "RearrangeYourInboxes";

        const string OpenEMLandICSTitleKey = "OpenEMLandICSPremiumFeatureDialogTitle";
        const string OpenEMLandICSMsgKey = "OpenEMLandICSPremiumFeatureDialogMessage";
        const string OpenEMLandICSImageSource = "OpenEMLICS";

        const string AddExistingAttachmentTitleKey = "AddExistingAttachmentPremiumFeatureDialogTitle";
        const string AddExistingAttachmentMsgKey = "AddExistingAttachmentPremiumFeatureDialogMessage";
        const string AddExistingAttachmentImageSource = "EmailsAsAttachments";

        /// <summary>
        /// Only the image is a constant for this feature; its title and message keys are written
        /// inline in RegisterFeatures.
        /// </summary>
        internal const string InsertOnlinePictureImageSource = "MailOnlinePicture";

        /// <summary>
        /// Queried once per feature during registration; the id passed to it must equal the id
        /// given to AddFeature.
        /// </summary>
        private readonly IRelatedFeatures relatedFeatures;
        
        public OrganizerLockedFeatures(IRelatedFeatures relatedFeatures) : base()
        {
            this.relatedFeatures = relatedFeatures;
        }

        protected override void RegisterFeatures()
        {
            // With OrganizerRelatedFeatures as the source, every id here must match one of its
            // switch cases character for character, "Rearange Inboxes" included. Otherwise
            // GetRelatedFeatures throws ArgumentException and registration stops at that feature.
            AddFeature("Attach Mail", AttachMailTitleKey, AttachMailMsgKey, AttachMailImageSource,
                relatedFeatures.GetRelatedFeatures("Attach Mail"));
            AddFeature("Add Multiple Accounts", AddMultipleAccountsTitleKey, AddMultipleAccountsMsgKey, AddMultipleAccountsImageSource,
                relatedFeatures.GetRelatedFeatures("Add Multiple Accounts"));
            // "Open EML" and "Open ICS" are registered with the shared EML-and-ICS title, message
            // and image, so the two dialogs look identical.
            AddFeature("Open EML", OpenEMLandICSTitleKey, OpenEMLandICSMsgKey, OpenEMLandICSImageSource,
                relatedFeatures.GetRelatedFeatures("Open EML"));
            AddFeature("Open ICS", OpenEMLandICSTitleKey, OpenEMLandICSMsgKey, OpenEMLandICSImageSource,
                relatedFeatures.GetRelatedFeatures("Open ICS"));
            AddFeature("Add Custom Signature", AddCustomSignatureTitleKey, AddCustomSignatureMsgKey, AddCustomSignatureImageSource,
                relatedFeatures.GetRelatedFeatures("Add Custom Signature"));
            AddFeature("Rearange Inboxes", RearangeInboxesTitleKey, RearangeInboxesMsgKey, RearangeInboxesImageSource,
                relatedFeatures.GetRelatedFeatures("Rearange Inboxes"));
            AddFeature("Add Existing Attachment", AddExistingAttachmentTitleKey, AddExistingAttachmentMsgKey, AddExistingAttachmentImageSource,
                relatedFeatures.GetRelatedFeatures("Add Existing Attachment"));
            AddFeature("Insert Online Picture", "InsertOnlinePicturePremiumFeatureDialogTitle", "InsertOnlinePicturePremiumFeatureDialogMessage", InsertOnlinePictureImageSource,
                relatedFeatures.GetRelatedFeatures("Insert Online Picture"));
        }
    }
}
