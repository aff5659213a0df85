/*
 * Registers each premium feature id with its dialog title key, message key, image source, and
 * related-feature keys. The related-feature keys come from the injected IRelatedFeatures. Ids such
 * as "Import" and "Translate" here are the same strings other code uses to look features up, for
 * example the import wizard's lock check.
 */
using MiraLor.LockedFeatures;

namespace OfficeSuite.Organizer.App.Commands;

public class OrganizerLockedFeatures : LockedFeaturesBase
{
    /// <summary>
    /// Resource keys and image names for the premium-feature dialogs. The internal ones are
    /// readable elsewhere in the assembly.
    /// </summary>
    private const string AttachMailTitleKey = "AddMailAttachmentPremiumFeatureDialogTitle";
    private const string AttachMailMsgKey = "AddMailAttachmentPremiumFeatureDialogMessage";
    private const string AttachMailImageSource = "EmailsAsAttachments";
    private const string AddMultipleAccountsTitleKey = "AddMultipleAccountsSignaturePremiumFeatureDialogTitle";
    private const string AddMultipleAccountsMsgKey = "AddMultipleAccountsSignaturePremiumFeatureDialogMessage";
    private const string AddMultipleAccountsImageSource = "MultipleAccounts";
    private const string OpenEMLTitleKey = "OpenEMLPremiumFeatureDialogTitle";
    private const string OpenEMLMsgKey = "OpenEMLPremiumFeatureDialogMessage";
    private const string OpenEMLImageSource = "OpenEML";
    private const string AddCustomSignatureTitleKey = "AddCustomSignaturePremiumFeatureDialogTitle";
    private const string AddCustomSignatureMsgKey = "AddCustomSignaturePremiumFeatureDialogMessage";
    private const string AddCustomSignatureImageSource = "CustomSignature";
    internal const string RearangeInboxesTitleKey = "RearangeInboxesPremiumFeatureDialogTitle";
    private const string RearangeInboxesMsgKey = "RearangeInboxesPremiumFeatureDialogMessage";
    internal const string RearangeInboxesImageSource = "RearrangeYourInboxes";
    internal const string OpenSupportedFileExtensionsTitleKey = "OpenSupportedFileExtensionsPremiumFeatureDialogTitle";
    private const string OpenSupportedFileExtensionsMsgKey = "OpenSupportedFileExtensionsPremiumFeatureDialogMessage";
    internal const string OpenSupportedFileExtensionsImageSource = "OpenEMLICSVCF";
    private const string AddExistingAttachmentTitleKey = "AddExistingAttachmentPremiumFeatureDialogTitle";
    private const string AddExistingAttachmentMsgKey = "AddExistingAttachmentPremiumFeatureDialogMessage";
    private const string AddExistingAttachmentImageSource = "EmailsAsAttachments";
    internal const string InsertOnlinePictureImageSource = "MailOnlinePicture";
    internal const string ImportTitleKey = "ImportContactsAndEventsPremiumFeatureDialogTitle";
    private const string ImportMsgKey = "ImportContactsAndEventsPremiumFeatureDialogMessage";
    internal const string ImportImageSource = "Import_ICS_FilesPicture";
    internal const string TranslateTitleKey = "TranslatePremiumFeatureDialogTitle";
    private const string TranslateMsgKey = "TranslatePremiumFeatureDialogMessage";
    internal const string TranslateImageSource = "Translate_Email_Picture";

    private readonly IRelatedFeatures relatedFeatures;
    /// <summary>
    /// The related-feature source is stored, not queried, until RegisterFeatures runs.
    /// </summary>
    public OrganizerLockedFeatures(IRelatedFeatures relatedFeatures)
    {
        this.relatedFeatures = relatedFeatures;
    }

    /// <summary>
    /// Each AddFeature call passes the id, title key, message key, image source and related-feature
    /// list, in that order. The related list is fetched during registration, so when the source is
    /// OrganizerRelatedFeatures, any id it does not list throws ArgumentException here.
    /// </summary>
    protected override void RegisterFeatures()
    {
        AddFeature("Attach Mail", AttachMailTitleKey, AttachMailMsgKey, AttachMailImageSource,
            relatedFeatures.GetRelatedFeatures("Attach Mail"));
        AddFeature("Add Multiple Accounts", AddMultipleAccountsTitleKey, AddMultipleAccountsMsgKey,
            AddMultipleAccountsImageSource, relatedFeatures.GetRelatedFeatures("Add Multiple Accounts"));
        
        // "Open EML", "Open ICS" and "Open vCard" share the combined supported-file-extensions
        // title, message and image. They differ only in id and related-feature lookup.
        AddFeature("Open EML", OpenSupportedFileExtensionsTitleKey,
            OpenSupportedFileExtensionsMsgKey,
            OpenSupportedFileExtensionsImageSource,
            relatedFeatures.GetRelatedFeatures("Open EML"));
        AddFeature("Open ICS", OpenSupportedFileExtensionsTitleKey,
            OpenSupportedFileExtensionsMsgKey,
            OpenSupportedFileExtensionsImageSource,
            relatedFeatures.GetRelatedFeatures("Open ICS"));
        AddFeature("Open vCard", OpenSupportedFileExtensionsTitleKey,
            OpenSupportedFileExtensionsMsgKey,
            OpenSupportedFileExtensionsImageSource,
            relatedFeatures.GetRelatedFeatures("Open vCard"));
        AddFeature("Add Custom Signature", AddCustomSignatureTitleKey,
            AddCustomSignatureMsgKey,
            AddCustomSignatureImageSource,
            relatedFeatures.GetRelatedFeatures("Add Custom Signature"));
        // The id keeps the "Rearange" spelling. The related-feature source is queried with exactly
        // this string, so the spelling has to stay the same in both places.
        AddFeature("Rearange Inboxes", RearangeInboxesTitleKey, RearangeInboxesMsgKey,
            RearangeInboxesImageSource,
            relatedFeatures.GetRelatedFeatures("Rearange Inboxes"));
        AddFeature("Add Existing Attachment",
            AddExistingAttachmentTitleKey, AddExistingAttachmentMsgKey,
            AddExistingAttachmentImageSource,
            relatedFeatures.GetRelatedFeatures("Add Existing Attachment"));

        // The title and message keys are inline literals here, while the image uses the internal
        // constant.
        AddFeature("Insert Online Picture", 
            "InsertOnlinePicturePremiumFeatureDialogTitle",
            "InsertOnlinePicturePremiumFeatureDialogMessage",
            InsertOnlinePictureImageSource,
            relatedFeatures.GetRelatedFeatures("Insert Online Picture"));

        // This id is also the one the import wizard checks with FeatureIsLocked before opening.
        AddFeature("Import",
            ImportTitleKey, ImportMsgKey,
            ImportImageSource,
            relatedFeatures.GetRelatedFeatures("Import"));

        AddFeature("Translate",
            TranslateTitleKey, TranslateMsgKey,
            TranslateImageSource,
            relatedFeatures.GetRelatedFeatures("Translate"));
    }
}
