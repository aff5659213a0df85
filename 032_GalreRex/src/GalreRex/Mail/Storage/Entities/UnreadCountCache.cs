/*
 * Plain data holder pairing a long identifier with an unread count.
 */
namespace OfficeSuite.Mail.Storage.Entities
{
    public class UnreadCountCache
    {
        public long Id { get; set; }

        public long UnreadCount { get; set; }
    }
}
