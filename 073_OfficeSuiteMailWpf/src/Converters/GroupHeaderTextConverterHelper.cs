/*
 * Picks the display text for a mail list group header. It tests the runtime type of the group row
 * and returns a text for that grouping. Date and size groups are passed to shared text providers.
 * Subject, sender and recipient groups show the row's own cached value. Flag, draft, attachment,
 * read and importance groups choose one of two or three localized texts from the row's flags or
 * fields.
 */
using System;
using CommonServiceLocator;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Groups;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.CollectionView.Groups;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Mail.Wpf.Converters;

internal class GroupHeaderTextConverterHelper
{
    /// <summary>
    /// Both providers are static, so every helper instance shares the same two providers.
    /// </summary>
    private static readonly DateGroupToTextProvider dateGroupToTextProvider = new();
    private static readonly SizeGroupToTextProvider sizeGroupToTextProvider = new();
    /// <summary>
    /// This is resolved from the service locator when each instance is constructed, so the locator
    /// must be configured before any helper is created.
    /// </summary>
    private ILocalizationService localization = ServiceLocator.Current.GetInstance<ILocalizationService>();

    public object GetGroupHeaderText(MailMessageSummaryLight group)
    {
        // This stays null when the group matches none of the known group types, so callers get
        // null for unrecognized groups.
        object resultText = null;
        if (group is ReceivedDateGroup receivedDateGroup)
        {
            return dateGroupToTextProvider.GetGroupHeaderText(receivedDateGroup.Type, receivedDateGroup.UtcDeliveryDate);
        }
        else if (group is SizeGroup sizeGroup)
        {
            return sizeGroupToTextProvider.GetGroupHeaderText(sizeGroup.Type, sizeGroup.Range);
        }
        else if (group is SubjectGroup)
        {
            // A subject that is empty or only whitespace gets a dedicated "no subject" text. The
            // sender and recipient branches below fall back to a generic empty-value text instead.
            if (string.IsNullOrWhiteSpace(group.Subject))
            {
                return localization.Localize("OSM_MailListView_SubjectGroup_NoSubjectHeaderText");
            }

            return group.Subject;
        }
        else if (group is FromGroup)
        {
            if (string.IsNullOrWhiteSpace(group.SenderCache))
            {
                return localization.Localize("OSM_EmptyValue");
            }

            return group.SenderCache;
        }
        else if (group is ToGroup)
        {
            if (string.IsNullOrWhiteSpace(group.ToCache))
            {
                return localization.Localize("OSM_EmptyValue");
            }

            return group.ToCache;
        }
        else if (group is FlagGroup)
        {
            // For each flag-based group, the state is read from CombinedFlags of the row that
            // stands for the group.
            if (group.CombinedFlags.HasFlag(MailMessageFlags.Flagged))
            {
                return localization.Localize("OSM_MailListView_FlagGroup_FlaggedHeaderText");
            }

            return localization.Localize("OSM_MailListView_FlagGroup_UnflaggedHeaderText");
        }
        else if (group is DraftGroup)
        {
            if (group.CombinedFlags.HasFlag(MailMessageFlags.Draft))
            {
                return localization.Localize("OSM_MailListView_DraftGroup_DraftHeaderText");
            }

            return localization.Localize("OSM_MailListView_DraftGroup_NotDraftHeaderText");
        }
        else if (group is AttachmentsGroup)
        {
            if (group.HasAttachments)
            {
                return localization.Localize("OSM_MailListView_AttachmentsGroup_HasAttachmentsHeaderText");
            }

            return localization.Localize("OSM_MailListView_AttachmentsGroup_NoAttachmentsHeaderText");
        }
        else if (group is UnreadGroup)
        {
            // A set Seen flag means the group holds read messages. Without it, the unread text is
            // returned.
            if (group.CombinedFlags.HasFlag(MailMessageFlags.Seen))
            {
                return localization.Localize("OSM_MailListView_UnreadGroup_ReadHeaderText");
            }

            return localization.Localize("OSM_MailListView_UnreadGroup_UnreadHeaderText");
        }
        else if (group is ImportanceGroup)
        {
            // Only High and Normal are tested explicitly. Any other importance value falls through
            // to the Low text.
            if (group.Importance == MailImportance.High)
            {
                return localization.Localize("OSM_MailListView_ImportanceGroup_HighHeaderText");
            }
            else if (group.Importance == MailImportance.Normal)
            {
                return localization.Localize("OSM_MailListView_ImportanceGroup_NormalHeaderText");
            }

            return localization.Localize("OSM_MailListView_ImportanceGroup_LowHeaderText");
        }

        return resultText;
    }
}
