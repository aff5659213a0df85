/*
 * Sort keys for mail, event and contact lists; DateReceived is 0, so a default value sorts by date
 * received.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum SortType
{
    DateReceived,
    DateSent,
    Subject,
    From,
    To,
    HasAttachments,
    IsDraft,
    IsFlagged,
    IsUnread,
    Size,
    Importance,
    Summary,
    Location,
    AppointmentType,
    StartDate,
    EndDate,
    Status,
    Folder,
    ContactName,
    ContactEmail,
    EventDuration
}
