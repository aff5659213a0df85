using System;
using OfficeSuite.Mail.Core.Mime;

namespace OfficeSuite.Html.Tidy
{
    /// <summary>
    /// Turns a mail body written in HTML into the plain text that the indexer stores, through the mail core's
    /// HtmlToTextConverter (098). That converter writes only what follows a body tag, so input with none (a plain-text
    /// body, an event's description, an HTML fragment) is first wrapped in one.
    /// </summary>
    public class HtmlTidy
    {
        public string HtmlToText(string html) => new HtmlToTextConverter().Convert(
            html.IndexOf("<body", StringComparison.OrdinalIgnoreCase) < 0 ? "<body>" + html + "</body>" : html);
    }
}
