using System;
using System.Collections.Generic;
using MiraLor.ApplicationCommercilization.Report;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;

namespace OfficeSuite.Organizer.App.Commands
{
    /// <summary>
    /// Supplies the organizer's tip-of-the-day entries as numbered factories. Each tip reuses a
    /// locked feature's image and dialog title key, adds its own tip text key, and carries the
    /// feature id and that feature's related features from the injected IRelatedFeatures.
    /// </summary>
    public class OrganizerTipsOfTheDay : TipsOfTheDaysBase
    {
        private readonly IRelatedFeatures relatedFeatures;

        public OrganizerTipsOfTheDay(IRelatedFeatures relatedFeatures) 
        {
            // Checked at construction because every tip factory calls relatedFeatures later.
            this.relatedFeatures = relatedFeatures ?? throw new ArgumentNullException(nameof(relatedFeatures));
        }

        /// <summary>
        /// The expression body builds a new dictionary on every read. Each view model, and its
        /// related-feature lookup, is created only when its factory is invoked. The image and title
        /// literals repeat values from OrganizerLockedFeatures, so a change in one place must be
        /// made in the other.
        /// </summary>
        public override Dictionary<int, Func<TipOfTheDayViewModel>> Tips => new Dictionary<int, Func<TipOfTheDayViewModel>>()
        {
            { 1, () => new TipOfTheDayViewModel("CustomSignature", "AddCustomSignaturePremiumFeatureDialogTitle", "CustomSignatureTipOfTheDay", "Add Custom Signature", relatedFeatures.GetRelatedFeatures("Add Custom Signature")) },
            { 2, () => new TipOfTheDayViewModel("EmailsAsAttachments", "AddMailAttachmentPremiumFeatureDialogTitle", "EmailAttachmentTipOfTheDay", "Attach Mail", relatedFeatures.GetRelatedFeatures("Attach Mail")) },
            { 3, () => new TipOfTheDayViewModel("MultipleAccounts", "AddMultipleAccountsSignaturePremiumFeatureDialogTitle", "MultipleAccountsTipOfTheDay", "Add Multiple Accounts", relatedFeatures.GetRelatedFeatures("Add Multiple Accounts")) },
            { 4, () => new TipOfTheDayViewModel("OpenEML", "OpenEMLPremiumFeatureDialogTitle", "OpenEMLTipOfTheDay", "Open EML", relatedFeatures.GetRelatedFeatures("Open EML")) },
            { 5, () => new TipOfTheDayViewModel("RearrangeYourInboxes", "RearangeInboxesPremiumFeatureDialogTitle", "RearrangeInboxesTipOfTheDay", "Rearange Inboxes", relatedFeatures.GetRelatedFeatures("Rearange Inboxes")) },
            { 6, () => new TipOfTheDayViewModel("MailOnlinePicture", "InsertOnlinePicturePremiumFeatureDialogTitle", "InsertOnlinePictureMailTipOfTheDay", "Insert Online Picture", relatedFeatures.GetRelatedFeatures("Insert Online Picture")) },

        };
    }
}
