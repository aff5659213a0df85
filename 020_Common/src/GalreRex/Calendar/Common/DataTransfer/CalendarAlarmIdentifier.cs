/*
 * Identifies an alarm by component identifier, folder and event; note the constructor takes
 * folderId before eventId.
 */
namespace OfficeSuite.Calendar.Common.DataTransfer;

public class CalendarAlarmIdentifier
{
    public CalendarAlarmIdentifier(string componentIdentifier, ulong folderId, ulong eventId)
    {
        ComponentIdentifier = componentIdentifier;
        EventId = eventId;
        FolderId = folderId;
    }

    public string ComponentIdentifier { get; }
    public ulong EventId { get; }
    public ulong FolderId { get; }
}
