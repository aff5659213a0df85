/*
 * Builds a new HTML message body from the mail editor's template resource, placing any given text
 * before it.
 */
using GalreRex.Mail.Core.Interfaces;

namespace GalreRex.Mail.Wpf.Core
{
    public class HtmlMessageBodyProvider : IMessageBodyProvider
    {
        public string GetNewMessageBody(string text)
        {
            var messageBody = MailEditor.MailEditorResources.NewMessageTemplate;
            // Null or empty text gives the bare template; otherwise the text is prepended, so "Hi"
            // yields "Hi" followed by the template.
            if (!string.IsNullOrEmpty(text))
            {
                return text + MailEditor.MailEditorResources.NewMessageTemplate;
            }

            return messageBody;
        }
    }
}
