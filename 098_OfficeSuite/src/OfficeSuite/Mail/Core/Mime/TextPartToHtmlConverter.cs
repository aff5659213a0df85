/*
 * Turns a MIME text part into HTML for display. Plain and format=flowed text is converted with
 * MimeKit's TextToHtml, while any other text subtype is returned as its raw text. A tag callback
 * restyles blockquote elements in the generated HTML.
 */
using MimeKit;
using MimeKit.Text;

namespace OfficeSuite.Mail.Core.Mime;

public class TextPartToHtmlConverter : ITextPartToHtmlConverter
{
    /// <summary>
    /// Writes each tag as produced, attributes included; for an opening blockquote it then adds an
    /// inline style to that tag, giving a grey left border and indentation.
    /// </summary>
    private readonly HtmlTagCallback htmlTagCallback = (HtmlTagContext tagContext, HtmlWriter htmlWriter) =>
    {
        tagContext.WriteTag(htmlWriter, true);
        if (tagContext.TagId == HtmlTagId.BlockQuote && !tagContext.IsEndTag)
        {
            htmlWriter.WriteAttribute(HtmlAttributeId.Style, "border:none;border-left:solid #CCCCCC 1.0pt;padding:0cm 0cm 0cm 8.0pt;margin-left:3.75pt;margin-top:2.25pt;margin-right:0cm;margin-bottom:5.0pt");
        }
    };

    public string ConvertToHtml(TextPart textPart)
    {
        var result = string.Empty;

        // A null part yields an empty string.
        if (textPart != null)
        {
            result = textPart.Text;

            if (textPart.IsPlain || textPart.IsFlowed)
            {
                if (textPart.IsFlowed)
                {
                    var converter = new FlowedToText();

                    // delsp=yes, in any case, makes FlowedToText drop the space before each soft
                    // line break; without the parameter the converter keeps its default.
                    if (textPart.ContentType.Parameters.TryGetValue("delsp", out string format))
                    {
                        // https://tools.ietf.org/html/rfc3676#section-4.2
                        converter.DeleteSpace = format.ToLowerInvariant() == "yes";
                    }

                    result = converter.Convert(textPart.Text);
                }

                // Replaces single lines ending with \r or \n or \r\n with <br/> and preserves spacing in a html block.
                result = new TextToHtml()
                {
                    HtmlTagCallback = htmlTagCallback
                }.Convert(result);
            }
        }

        return result;
    }
}
