using System.IO;
using System.Text;
using MimeKit.Text;

namespace OfficeSuite.Html.Tidy
{
    /// <summary>
    /// Turns a mail body written in HTML into the plain text that the indexer stores: the text of
    /// the document with its character references decoded, a line break for each line break tag and at
    /// each start and end of a block, and no script or style content. Reads the HTML with MimeKit's tokenizer.
    /// </summary>
    public class HtmlTidy
    {
        public string HtmlToText(string html)
        {
            var text = new StringBuilder();
            var inStyle = false;
            var tokenizer = new HtmlTokenizer(new StringReader(html));
            while (tokenizer.ReadNextToken(out var token))
            {
                if (token is HtmlDataToken data && token.Kind == HtmlTokenKind.Data && !inStyle)
                {
                    text.Append(data.Data);
                }
                else if (token is HtmlTagToken tag)
                {
                    if (tag.Id == HtmlTagId.Style)
                    {
                        inStyle = !tag.IsEndTag && !tag.IsEmptyElement;
                    }
                    else if (tag.Id == HtmlTagId.Br || IsBlock(tag.Id))
                    {
                        text.AppendLine();
                    }
                }
            }

            return text.ToString().Trim();
        }

        private static bool IsBlock(HtmlTagId id) => id is HtmlTagId.P or HtmlTagId.Div or HtmlTagId.LI or HtmlTagId.TR
            or HtmlTagId.H1 or HtmlTagId.H2 or HtmlTagId.H3 or HtmlTagId.H4 or HtmlTagId.H5 or HtmlTagId.H6;
    }
}
