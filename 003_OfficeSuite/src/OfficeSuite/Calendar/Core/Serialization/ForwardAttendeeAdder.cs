using Ical.Net;
using Ical.Net.CalendarComponents;
using Ical.Net.DataTypes;
using Ical.Net.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;

namespace OfficeSuite.Calendar.Core.Serialization;

/// <summary>
/// One resolved attendee to append to a forwarded invitation.
/// </summary>
public sealed class ForwardAttendee
{
    public ForwardAttendee(string address, string displayName, bool optional)
    {
        Address = address;
        DisplayName = displayName;
        Optional = optional;
    }

    public string Address { get; }
    public string DisplayName { get; }
    public bool Optional { get; }
}

/// <summary>
/// Appends the recipients of a forwarded meeting request to its serialized iCalendar as attendees
/// who are asked to respond.
/// </summary>
public sealed class ForwardAttendeeAdder : IForwardAttendeeAdder
{
    private const string MailtoScheme = "mailto:";
    private const string RequestMethod = "REQUEST";
    private const string NeedsAction = "NEEDS-ACTION";
    private const string RequiredRole = "REQ-PARTICIPANT";
    private const string OptionalRole = "OPT-PARTICIPANT";

    /// <summary>
    /// Returns the iCalendar with <paramref name="recipients"/> appended as attendees on every event
    /// that doesn't already list them (case-insensitive address match). Returns the input unchanged
    /// when there's nothing to add, the recipient list is empty, the calendar method isn't REQUEST, or
    /// parsing fails.
    /// </summary>
    public string AddAttendees(string iCalendar, IReadOnlyCollection<ForwardAttendee> recipients)
    {
        if (string.IsNullOrEmpty(iCalendar) || recipients is null || recipients.Count == 0)
        {
            return iCalendar;
        }

        // Any text before BEGIN:VCALENDAR, such as mail headers, is cut off before parsing, so
        // when attendees are added the returned text starts at BEGIN:VCALENDAR. A missing marker
        // leaves the input whole.
        var calendarStart = iCalendar.IndexOf("BEGIN:VCALENDAR", StringComparison.OrdinalIgnoreCase);
        var content = calendarStart > 0 ? iCalendar.Substring(calendarStart) : iCalendar;

        Ical.Net.Calendar calendar;
        try
        {
            calendar = Ical.Net.Calendar.Load(content);
        }
        catch
        {
            return iCalendar;
        }

        if (calendar is null || !string.Equals(calendar.Method, RequestMethod, StringComparison.OrdinalIgnoreCase))
        {
            return iCalendar;
        }

        var changes = 0;
        foreach (var calendarEvent in calendar.Events)
        {
            var existingAddresses = new HashSet<string>(
                calendarEvent.Attendees
                    .Select(AddressOf)
                    .Where(a => a != null),
                StringComparer.OrdinalIgnoreCase);

            foreach (var recipient in recipients)
            {
                // Add also records each new recipient, so a recipient listed twice is added only
                // once per event.
                if (string.IsNullOrEmpty(recipient.Address) || !existingAddresses.Add(recipient.Address))
                {
                    continue;
                }

                calendarEvent.Attendees.Add(new Attendee()
                {
                    Value = new Uri(MailtoScheme + recipient.Address),
                    CommonName = string.IsNullOrEmpty(recipient.DisplayName) ? null : recipient.DisplayName,
                    Role = recipient.Optional ? OptionalRole : RequiredRole,
                    ParticipationStatus = NeedsAction,
                    Rsvp = true,
                });
                changes++;
            }
        }

        // Re-serializing only when something was added means the input comes back byte-for-byte
        // when nothing changed.
        return changes > 0 ? new CalendarSerializer().SerializeToString(calendar) : iCalendar;
    }

    /// <summary>
    /// Yields the bare address for mailto: values, the whole value for other schemes, and null when
    /// there is no value.
    /// </summary>
    private static string AddressOf(Attendee attendee)
    {
        var address = attendee?.Value?.ToString();
        if (address is null)
        {
            return null;
        }

        return address.StartsWith(MailtoScheme, StringComparison.OrdinalIgnoreCase)
            ? address.Substring(MailtoScheme.Length)
            : address;
    }
}
