/*
 * Supplies eight tip-of-the-day entries, keyed 1 to 8. Each tip is a factory that builds its view
 * model on demand. Each tip reuses a premium feature's image, title key and id, and fetches
 * related features through the injected IRelatedFeatures only when its factory runs.
 */
using System;
using System.Collections.Generic;
using MiraLor.Controls.Dialogs.TipOfTheDay;

namespace OfficeSuite.Organizer.App.Commands;

public class OrganizerTipsOfTheDay : TipsOfTheDaysBase
{
    private readonly MiraLor.LockedFeatures.IRelatedFeatures relatedFeatures;
    public OrganizerTipsOfTheDay(MiraLor.LockedFeatures.IRelatedFeatures relatedFeatures)
    {
        // Fails at construction instead of when a tip factory first runs.
        this.relatedFeatures = relatedFeatures ?? throw new ArgumentNullException(nameof(relatedFeatures));
    }

    /// <summary>
    /// Expression-bodied, so every read builds a new dictionary and new lambdas. The lambdas
    /// capture relatedFeatures, and GetRelatedFeatures runs only when a factory is invoked.
    /// </summary>
    public override Dictionary<int, Func<TipOfTheDayViewModel>> Tips => new Dictionary<int, Func<TipOfTheDayViewModel>>
    {
        {
            1,
            () => new TipOfTheDayViewModel("CustomSignature",
                "AddCustomSignaturePremiumFeatureDialogTitle",
                "CustomSignatureTipOfTheDay",
                "Add Custom Signature",
                relatedFeatures.GetRelatedFeatures("Add Custom Signature"),
                false)
        },
        {
            2,
            () => new TipOfTheDayViewModel("EmailsAsAttachments", "AddMailAttachmentPremiumFeatureDialogTitle",
                "EmailAttachmentTipOfTheDay", "Attach Mail",
                relatedFeatures.GetRelatedFeatures("Attach Mail"), false)
        },
        {
            3,
            () => new TipOfTheDayViewModel("MultipleAccounts", "AddMultipleAccountsSignaturePremiumFeatureDialogTitle",
                "MultipleAccountsTipOfTheDay", "Add Multiple Accounts",
                relatedFeatures.GetRelatedFeatures("Add Multiple Accounts"), false)
        },
        {
            4,
            () => new TipOfTheDayViewModel("OpenEMLICSVCF", "OpenSupportedFileExtensionsPremiumFeatureDialogTitle",
                "OpenSupportedFileExtensionsPremiumFeatureTipOfTheDay", "Open EML",
                relatedFeatures.GetRelatedFeatures("Open EML"), false)
        },
        {
            5,
            () => new TipOfTheDayViewModel("RearrangeYourInboxes", "RearangeInboxesPremiumFeatureDialogTitle",
                "RearrangeInboxesTipOfTheDay", "Rearange Inboxes",
                relatedFeatures.GetRelatedFeatures("Rearange Inboxes"), false)
        },
        {
            6,
            () => new TipOfTheDayViewModel("MailOnlinePicture", "InsertOnlinePicturePremiumFeatureDialogTitle",
                "InsertOnlinePictureMailTipOfTheDay", 
                "Insert Online Picture",
                relatedFeatures.GetRelatedFeatures("Insert Online Picture"), false)
        },
        {
            7,
            () => new TipOfTheDayViewModel("Import_ICS_FilesPicture", "ImportContactsAndEventsPremiumFeatureDialogTitle",
                "ImportContactsAndEventsPremiumFeatureTipOfTheDay", 
                "Import",
                relatedFeatures.GetRelatedFeatures("Import"), 
                false)
        },
        {
            8,
            () => new TipOfTheDayViewModel("Translate_Email_Picture", "TranslatePremiumFeatureDialogTitle",
                "TranslatePremiumFeatureTipOfTheDay", 
                "Translate",
                relatedFeatures.GetRelatedFeatures("Translate"), 
                false)
        }
    };
}
