using OfficeSuite.Mail.Core.Mime;

namespace OfficeSuite.Html.Tidy
{
    /// <summary>
    /// Turns a mail body written in HTML into the plain text that the indexer stores, through the mail core's
    /// HtmlToTextConverter (098).
    /// </summary>
    public class HtmlTidy
    {
        public string HtmlToText(string html) => new HtmlToTextConverter().Convert(html);
    }
}
