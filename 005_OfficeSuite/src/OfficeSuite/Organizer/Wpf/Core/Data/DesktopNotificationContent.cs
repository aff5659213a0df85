/*
 * Plain data holder for a desktop notification: text, a message count and an account item.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Organizer.Wpf.Core.Data
{
    public class DesktopNotificationContent
    {
        public string Text { get; set; }
        public int NumberOfMessages { get; set; }
        public AccountItem Message { get; set; }
    }
}
