using Ical.Net.DataTypes;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Calendar.Core.DataServices;

public static class EmailAddressExtensions
{
    //
    // Extract plain email address from different mailto: schemes
    //
    public static string GetEmailAddress(this Attendee attendee)
    {
        // Reads the URI's original text rather than its parsed form, so the address keeps the
        // spelling it was given in.
        return attendee?.Value?.OriginalString?.ToLowerInvariant().Replace("mailto:", string.Empty);
    }

    public static string GetEmail(this CalendarAttendee attendee)
    {
        return attendee?.Address?.ToLowerInvariant().Replace("mailto:", string.Empty);
    }

    public static string GetOrganizerEmail(this CalendarEvent calendarEvent)
    {
        return calendarEvent?.OrganizerAddress?.ToLowerInvariant().Replace("mailto:", string.Empty);
    }
        
    public static void SetOrganizerEmail(this CalendarEvent calendarEvent, string emailAddress, string displayName)
    {
        // The mailto: prefix is added so that GetOrganizerEmail can strip it again; a null address
        // clears the organizer, and the display name is set in either case.
        calendarEvent.OrganizerAddress = emailAddress is not null ? $"mailto:{emailAddress}" : null;
        calendarEvent.OrganizerDisplayName = displayName;
    }

    public static bool EmailEquals(this CalendarAttendee attendee, string other)
    {
        return attendee.GetEmail().EmailEquals(other);
    }

    public static bool OrganizerEmailEquals(this CalendarEvent calendarEvent, string other)
    {
        return calendarEvent.GetOrganizerEmail().EmailEquals(other);
    }

    public static string GetEmailAddress(this Ical.Net.DataTypes.Organizer organizer)
    {
        return organizer?.Value?.OriginalString?.ToLowerInvariant().Replace("mailto:", string.Empty);
    }

    private static bool EmailEquals(this string email, string other)
    {
        return string.Equals(email, other, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool EmailEquals(this Attendee attendee, string other)
    {
        return attendee.GetEmailAddress().EmailEquals(other);
    }

    public static bool EmailEquals(this Ical.Net.DataTypes.Organizer organizer, string other)
    {
        return organizer.GetEmailAddress().EmailEquals(other);
    }

    public static string GetEmail(this IAttendee attendee)
    {
        return attendee?.Email?.ToLowerInvariant().Replace("mailto:", string.Empty);
    }

    public static bool EmailEquals(this IAttendee attendee, string other)
    {
        return attendee.GetEmail().EmailEquals(other);
    }
        
    public static string GetOrganizerEmail(this IOccurrence occurrence)
    {
        return occurrence?.OrganizerAddress?.ToLowerInvariant().Replace("mailto:", string.Empty);
    }

    public static bool OrganizerEmailEquals(this IOccurrence occurrence, string other)
    {
        return occurrence.GetOrganizerEmail().EmailEquals(other);
    }
}
