using System;
using System.Collections.Generic;
using MiraLor.ApplicationCommercilization.Report;
using MiraLor.LockedFeatures;

namespace OfficeSuite.Organizer.App.Commands
{
    /// <summary>
    /// Maps a premium feature id to the resource keys of other features to advertise beside it. Any
    /// unknown id throws ArgumentException. Several ids resolve to the same list: "Attach Mail",
    /// "Rearange Inboxes", "Open ICS", "Open EML" and "Add Existing Attachment" all return the
    /// four-key email-as-attachment list. Every call builds a fresh collection, so a caller that
    /// changes its result does not affect later calls.
    /// </summary>
    public class OrganizerRelatedFeatures : CommonRelatedFeatures
    {
        /// <summary>
        /// Each constant holds its own name as its value and is used as a resource key. Three more
        /// keys are written inline in the lists below.
        /// </summary>
        const string MultipleEmailAccountsRelatedFeatureText = "MultipleEmailAccountsRelatedFeatureText";
        const string DragDropEmalAsAttachmentRelatedFeatureText = "DragDropEmalAsAttachmentRelatedFeatureText";
        const string CreateAndUseCustomSignaturesRelatedFeatureText = "CreateAndUseCustomSignaturesRelatedFeatureText";
        const string CreateCustomSignaturesRelatedFeatureText = "CreateCustomSignaturesRelatedFeatureText";
        const string OpenEmlAttachmentRelatedFeatureText = "OpenEmlAttachmentRelatedFeatureText";
        const string DragDropAnEmailAsAnAttachmentFeatureText = "DragDropAnEmailAsAnAttachmentFeatureText";
        const string UseSharedCalendarsFeatureText = "UseSharedCalendarsFeatureText";
        const string WorkWithMultipleCalendarsFeatureText = "WorkWithMultipleCalendarsFeatureText";

        /// <summary>
        /// Example trace: "Add Existing Attachment" goes to
        /// GetAddExistingAttachmentRelatedFeatures, then GetEmlAttachmentRelatedFeatures, then
        /// GetAddEmailAsAttachmentRelatedFeatures, and yields the custom-signature,
        /// multiple-accounts, drag-drop and drive-storage keys.
        /// </summary>
        public override IEnumerable<string> GetRelatedFeatures(string featureId)
        {
            switch (featureId)
            {
                case "Attach Mail":
                    return GetAddEmailAsAttachmentRelatedFeatures();
                case "Add Multiple Accounts":
                    return GetAddMultipleAccountsRelatedFeatures();
                case "Open EML":
                    return GetEmlAttachmentRelatedFeatures();
                case "Add Custom Signature":
                    return GetAddCustomSignatureRelatedFeatures();
                case "Rearange Inboxes":
                    return GetAddEmailAsAttachmentRelatedFeatures();
                case "Open ICS":
                    return GetAddEmailAsAttachmentRelatedFeatures();
                case "Add Existing Attachment":
                    return GetAddExistingAttachmentRelatedFeatures();
                case "Insert Online Picture":
                    return GetInsertOnlinePictureFeatures();
                default:
                    throw new ArgumentException("Not supported feature");
            }
        }

        /// <summary>
        /// The longest list, with six keys. It is returned as an array rather than a List, so
        /// casting it to IList and adding items fails.
        /// </summary>
        private IEnumerable<string> GetInsertOnlinePictureFeatures()
        {
            return new string[]
            {
                CreateAndUseCustomSignaturesRelatedFeatureText,
                MultipleEmailAccountsRelatedFeatureText,
                DragDropAnEmailAsAnAttachmentFeatureText,
                "PrintAndExportRelatedFeatureText",
                "ExpandDriveStorageRelatedFeatureText",
                "EncryptAndProtectDocumentsRelatedFeatureText"
            };
        }

        /// <summary>
        /// Leaves out the multiple-accounts key so the feature being promoted is not listed among
        /// its own related features. It uses the DragDropEmal key, not DragDropAnEmail.
        /// </summary>
        private IEnumerable<string> GetAddMultipleAccountsRelatedFeatures()
        {
            return new List<string>()
            {
                CreateAndUseCustomSignaturesRelatedFeatureText,
                DragDropEmalAsAttachmentRelatedFeatureText,
                "PrintAndExportRelatedFeatureText",
                "ExpandDriveStorageRelatedFeatureText",
                "EncryptAndProtectDocumentsRelatedFeatureText"
            };
        }

        /// <summary>
        /// Leaves out the custom-signature keys for the same reason and otherwise matches the
        /// multiple-accounts list.
        /// </summary>
        private IEnumerable<string> GetAddCustomSignatureRelatedFeatures()
        {
            return new List<string>()
            {
                MultipleEmailAccountsRelatedFeatureText,
                DragDropEmalAsAttachmentRelatedFeatureText,
                "PrintAndExportRelatedFeatureText",
                "ExpandDriveStorageRelatedFeatureText",
                "EncryptAndProtectDocumentsRelatedFeatureText"
            };
        }

        /// <summary>
        /// The shared four-key list that five feature ids return. It has no print or encryption
        /// keys, unlike the account and signature lists.
        /// </summary>
        private IEnumerable<string> GetAddEmailAsAttachmentRelatedFeatures()
        {
            return new List<string>()
            {
                CreateAndUseCustomSignaturesRelatedFeatureText,
                MultipleEmailAccountsRelatedFeatureText,
                DragDropAnEmailAsAnAttachmentFeatureText,
                "ExpandDriveStorageRelatedFeatureText"
            };
        }

        private IEnumerable<string> GetEmlAttachmentRelatedFeatures()
        {
            return GetAddEmailAsAttachmentRelatedFeatures();
        }

        private IEnumerable<string> GetAddExistingAttachmentRelatedFeatures()
        {
            return GetEmlAttachmentRelatedFeatures();
        }
    }
}
