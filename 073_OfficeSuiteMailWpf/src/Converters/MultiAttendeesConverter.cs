/*
 * Multi-binding converter that takes a composite format string and a List<object> of participation
 * roles or statuses, replaces each item with its localized text, and fills the format with those
 * texts in list order. Any missing, null or wrongly typed input gives null instead of text.
 * ConvertBack returns null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Wpf.Converters;

public class MultiAttendeesConverter : IMultiValueConverter
{
    public object? Convert(object?[]? values, Type targetType, object? parameter, CultureInfo culture)
    {
        // Needs at least the format string at index 0 and the item list at index 1; any later
        // values are ignored.
        if (values == null || values.Count() < 2)
        {
            return null;
        }

        if (values[0] == null || values[1] == null)
        {
            return null;
        }

        var format = values[0] as string;
        // The cast needs exactly List<object>; an array or a typed list such as
        // List<ParticipationRole> fails it and the method returns null.
        var all = values[1] as List<object>;

        if (format == null || all == null)
        {
            return null;
        }

        var strings = new List<string>();
        foreach (var obj in all)
        {
            var s = Translate(obj);
            strings.Add(s);
        }

        // Placeholders index the translated list. Example: format "{0} ({1})" with Required and
        // Accepted gives the Required role text followed by the Accepted status text in
        // parentheses. A placeholder beyond the list length makes string.Format throw
        // FormatException.
        return string.Format(format, [.. strings]);
    }

    /// <summary>
    /// Roles and statuses map to their own resource strings; any other object, or an enum value
    /// with no case here, falls through to the Other role text.
    /// </summary>
    private string Translate(object obj)
    {
        if (obj is ParticipationRole participationRole)
        {
            switch (participationRole)
            {
                case ParticipationRole.Optional:
                    return OfficeStrings.OSM_ParticipantRole_Optional;
                case ParticipationRole.Required:
                    return OfficeStrings.OSM_ParticipantRole_Required;
                case ParticipationRole.Chair:
                    return OfficeStrings.OSM_ParticipantRole_Chair;
                case ParticipationRole.NonParticipant:
                    return OfficeStrings.OSM_ParticipantRole_NonParticipant;
            }
        }
        else if (obj is ParticipationStatus participationStatus)
        {
            switch (participationStatus)
            {
                case ParticipationStatus.Accepted:
                    return OfficeStrings.OSM_InvitationStatusAccepted;
                case ParticipationStatus.Tentative:
                    return OfficeStrings.OSM_InvitationStatusTentative;
                case ParticipationStatus.Declined:
                    return OfficeStrings.OSM_InvitationStatusDeclined;
                case ParticipationStatus.NeedsAction:
                    return OfficeStrings.OSM_InvitationStatusNeedsAction;
                case ParticipationStatus.Cancelled:
                    return OfficeStrings.OSM_InvitationStatusCancelled;
                case ParticipationStatus.Completed:
                    return OfficeStrings.OSM_InvitationStatusCompleted;
                case ParticipationStatus.Confirmed:
                    return OfficeStrings.OSM_InvitationStatusConfirmed;
                case ParticipationStatus.Delegated:
                    return OfficeStrings.OSM_InvitationStatusDelegated;
                case ParticipationStatus.InProcess:
                    return OfficeStrings.OSM_InvitationStatusInProcess;
                case ParticipationStatus.None:
                    return OfficeStrings.OSM_InvitationStatusNone;
            }
        }

        return OfficeStrings.OSM_ParticipantRole_Other;
    }

    public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
    {
        return null;
    }
}
