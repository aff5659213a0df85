/*
 * Settings for showing one message: the message, remote content permission, text direction and a
 * highlight pattern.
 */
using OfficeSuite.Organizer.Common.Data;

namespace OfficeSuite.Mail.MailViewer
{
    public class MailViewerContext
    {
        public bool AllowRemoteContent { get; set; }

        public AccountItem Message { get; set; }

        public bool IsRightToLeft { get; set; }

        public string HighlightRegex { get; set; }
    }
}
