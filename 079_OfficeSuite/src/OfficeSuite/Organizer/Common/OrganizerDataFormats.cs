/*
 * Shared format instances for mail message list data, each named after its own field and given a
 * fixed id.
 */
namespace OfficeSuite.Organizer.Common;

public class OrganizerDataFormats
{
    //MailMessage
    public static readonly OrganizerDataFormat MailMessagePartListData =
        new(998, nameof(MailMessagePartListData));

    public static readonly OrganizerDataFormat MailMessageListData =
        new(999, nameof(MailMessageListData));
}
