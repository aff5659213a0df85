/*
 * Carries a translated message body with its subject and target language, raised by MailViewerHost
 * and re-raised by MailViewer.
 */
using System;

namespace OfficeSuite.Mail.MailViewer
{
    public class TranslatedContentEventArgs : EventArgs
    {
        public TranslatedContentEventArgs(string toLanguage, string subject, string content)
        {
            this.ToLanguage = toLanguage;
            this.Subject = subject;
            this.Content = content;
        }

        public string ToLanguage { get; }
        public string Subject { get; }
        public string Content { get; }
    }
}
