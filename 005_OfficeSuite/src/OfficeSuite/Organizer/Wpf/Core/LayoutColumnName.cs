/*
 * Names layout columns with explicit integer values; None is zero, the default of an uninitialized
 * value.
 */
namespace OfficeSuite.Organizer.Wpf.Core
{
    public enum LayoutColumnName
    {
        None = 0,
        ReadUnread = 1,
        Portrait = 2,
        Title = 3,
        Importance = 4,
        ReplyForward = 5,
        Subject = 6,
        CalendarItem = 7,
        Attachment = 8,
        Draft = 9,
        Date = 10,
        Size = 11,
        MailOperations = 12
    }
}
