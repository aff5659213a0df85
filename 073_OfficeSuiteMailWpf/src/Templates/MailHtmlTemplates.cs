using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Mail.Wpf.Templates
{
    /// <summary>One row of the HTML that a drag or copy of messages carries.</summary>
    public class MailMessagesListHtmlTemplateDataItem
    {
        public int AccountId { get; set; }

        public ulong MessageId { get; set; }

        public string From { get; set; }

        public string Subject { get; set; }

        public DateTime Received { get; set; }
    }

    /// <summary>An HTML table of the dragged or copied messages: from, subject and date received.</summary>
    public class MailMessagesListHtmlTemplate
    {
        private readonly IEnumerable<MailMessagesListHtmlTemplateDataItem> items;

        public MailMessagesListHtmlTemplate(IEnumerable<MailMessagesListHtmlTemplateDataItem> items)
        {
            this.items = items;
        }

        public string TransformText() => HtmlTable.Write(items.Select(i => new[] { i.From, i.Subject, i.Received.ToString("g") }));
    }

    /// <summary>An HTML table of the dragged or copied message parts: account and part id.</summary>
    public class MailMessagePartListHtmlTemplate
    {
        private readonly IEnumerable<AccountMessagePartId> parts;

        public MailMessagePartListHtmlTemplate(IEnumerable<AccountMessagePartId> parts)
        {
            this.parts = parts;
        }

        public string TransformText() => HtmlTable.Write(parts.Select(p => new[] { p.Account?.Id.ToString(), p.MessagePartId.ToString() }));
    }

    internal static class HtmlTable
    {
        public static string Write(IEnumerable<string[]> rows)
        {
            var html = new StringBuilder("<html><body><table>");
            foreach (var row in rows)
            {
                html.Append("<tr>");
                foreach (var cell in row)
                {
                    html.Append("<td>").Append(WebUtility.HtmlEncode(cell ?? string.Empty)).Append("</td>");
                }

                html.Append("</tr>");
            }

            return html.Append("</table></body></html>").ToString();
        }
    }
}
