/*
 * Builds a new message body from the editor's new-message template, placing any non-empty given
 * text in front of it; null or empty text gives the template alone.
 */
using GalreRex.Mail.Core.Interfaces;
using GalreRex.Mail.MailEditor;

namespace GalreRex.Mail.Wpf.Core
{
    public class HtmlMessageBodyProvider : IMessageBodyProvider
    {
        public string GetNewMessageBody(string text)
        {
            var body = MailEditorResources.NewMessageTemplate;

            if (!string.IsNullOrEmpty(text))
            {
                body = text + MailEditorResources.NewMessageTemplate;
            }

            return body;
        }
    }
}
