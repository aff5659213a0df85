/*
 * Holds a desktop notification's text and the number of messages it reports.
 */
namespace GalreRex.Mail.Wpf.Core.Data
{
    public class DesktopNotificationContent
    {
        public string Text { get; set; }
        public int NumberOfMessages { get; set; }
    }
}
