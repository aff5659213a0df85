/*
 * Enumerates the properties that lists can be sorted by, covering mail fields, calendar event
 * fields, contact fields and generic ids, names and dates.
 */
namespace OfficeSuite.Organizer.Core
{
    public enum SortPropertyType
    {
        UniqueId,
        ReceivedDate,
        Size,
        Subject,
        From,
        To,
        Unread,
        Flagged,
        Importance,
        HasAttachments,
        IsDraft,
        EventSummary,
        EventLocation,
        AppointmentType,
        EventStartDate,
        EventEndDate,
        AttendeeStatus,
        CalendarFolder,
        ContactName,
        ContactEmail,
        Id,
        DisplayName,
        AlphabetGrouping,
        Account_ListItemId,
        Contacts_ContactMin_DisplayName,
        Contacts_ContactMin_DisplayNameEmail,
        EventDuration,
        ContactGroupName,
        Date
    }
}
