/*
 * Maps a premium feature id to the resource keys of related features shown beside it. Every call
 * builds a new collection from one of four lists, and ids not in the switch throw
 * ArgumentException. OrganizerLockedFeatures and OrganizerTipsOfTheDay both call
 * GetRelatedFeatures with the ids listed here.
 */
using System;
using System.Collections.Generic;
using MiraLor.LockedFeatures;

namespace OfficeSuite.Organizer.App.Commands;

public class OrganizerRelatedFeatures : CommonRelatedFeatures
{
    private const string MultipleEmailAccountsRelatedFeatureText = "MultipleEmailAccountsRelatedFeatureText";
    private const string DragDropEmalAsAttachmentRelatedFeatureText = "DragDropEmalAsAttachmentRelatedFeatureText";
    private const string CreateAndUseCustomSignaturesRelatedFeatureText = "CreateAndUseCustomSignaturesRelatedFeatureText";
    private const string CreateCustomSignaturesRelatedFeatureText = "CreateCustomSignaturesRelatedFeatureText";
    private const string OpenEmlAttachmentRelatedFeatureText = "OpenEmlAttachmentRelatedFeatureText";
    private const string DragDropAnEmailAsAnAttachmentFeatureText = "DragDropAnEmailAsAnAttachmentFeatureText";
    private const string UseSharedCalendarsFeatureText = "UseSharedCalendarsFeatureText";
    private const string WorkWithMultipleCalendarsFeatureText = "WorkWithMultipleCalendarsFeatureText";


    /// <summary>
    /// Matching is exact and case-sensitive. For example, "Import" returns the four-key attachment
    /// list, while "import" throws.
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
                // Rearange Inboxes, Open ICS, Open vCard, Import and Translate reuse the
                // attachment list rather than having lists of their own.
                return GetAddEmailAsAttachmentRelatedFeatures();
            case "Open ICS":
                return GetAddEmailAsAttachmentRelatedFeatures();
            case "Add Existing Attachment":
                return GetAddExistingAttachmentRelatedFeatures();
            case "Insert Online Picture":
                return GetInsertOnlinePictureFeatures();
            case "Open vCard":
                return GetAddEmailAsAttachmentRelatedFeatures();
            case "Import":
                return GetAddEmailAsAttachmentRelatedFeatures();
            case "Translate":
                return GetAddEmailAsAttachmentRelatedFeatures();
            default:
                // Callers register or look up features with these ids, so an unknown id fails at
                // that call, not later.
                throw new ArgumentException("Not supported feature");
        }
    }

    /// <summary>
    /// The only six-key list. It combines the attachment list's first three keys with the print,
    /// storage and encryption keys.
    /// </summary>
    private IEnumerable<string> GetInsertOnlinePictureFeatures()
    {
        return new[] {
            CreateAndUseCustomSignaturesRelatedFeatureText,
            MultipleEmailAccountsRelatedFeatureText,
            DragDropAnEmailAsAnAttachmentFeatureText,
            "PrintAndExportRelatedFeatureText",
            "ExpandDriveStorageRelatedFeatureText",
            "EncryptAndProtectDocumentsRelatedFeatureText"
        };
    }

    /// <summary>
    /// Leaves out the multiple-accounts key, so a feature's own benefit is not listed as related to
    /// itself.
    /// </summary>
    private IEnumerable<string> GetAddMultipleAccountsRelatedFeatures()
    {
        return new List<string>
        {
            CreateAndUseCustomSignaturesRelatedFeatureText,
            DragDropEmalAsAttachmentRelatedFeatureText,
            "PrintAndExportRelatedFeatureText",
            "ExpandDriveStorageRelatedFeatureText",
            "EncryptAndProtectDocumentsRelatedFeatureText"
        };
    }

    /// <summary>
    /// The same idea as above: the custom-signature key is left out of its own list.
    /// </summary>
    private IEnumerable<string> GetAddCustomSignatureRelatedFeatures()
    {
        return new List<string>
        {
            MultipleEmailAccountsRelatedFeatureText,
            DragDropEmalAsAttachmentRelatedFeatureText,
            "PrintAndExportRelatedFeatureText",
            "ExpandDriveStorageRelatedFeatureText",
            "EncryptAndProtectDocumentsRelatedFeatureText"
        };
    }

    /// <summary>
    /// A new List on every call, so one caller changing its result does not affect another caller's
    /// list.
    /// </summary>
    private IEnumerable<string> GetAddEmailAsAttachmentRelatedFeatures() =>
    new List<string>
        {
            CreateAndUseCustomSignaturesRelatedFeatureText,
            MultipleEmailAccountsRelatedFeatureText,
            DragDropAnEmailAsAnAttachmentFeatureText,
            "ExpandDriveStorageRelatedFeatureText",
        };

    /// <summary>
    /// Both the EML and existing-attachment lookups resolve through this chain to the same four-key
    /// list.
    /// </summary>
    private IEnumerable<string> GetEmlAttachmentRelatedFeatures() => GetAddEmailAsAttachmentRelatedFeatures();
    private IEnumerable<string> GetAddExistingAttachmentRelatedFeatures() => GetEmlAttachmentRelatedFeatures();
}
