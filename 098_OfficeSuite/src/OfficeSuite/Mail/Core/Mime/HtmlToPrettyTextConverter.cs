/*
 * Turns an HTML message body into plain text for a TextWriter, using MimeKit's HtmlTokenizer.
 * Convert writes the optional Header first and then walks the tokens. Nothing is emitted until a
 * body tag is seen. Start tags are pushed on a tag stack and end tags popped from it, and each
 * data token is formatted by the innermost open tag. After each line break, GetPrefix writes one
 * '>' per open blockquote, read from the blockQuoteLevel field, so quoted text stays marked. The
 * optional Footer is written last.
 */
using System.IO;
using MimeKit;
using MimeKit.Text;
using System.Text;

namespace OfficeSuite.Mail.Core.Mime;

public class HtmlToPrettyTextConverter : TextConverter
{
    public HtmlToPrettyTextConverter()
    {
    }

    public override TextFormat InputFormat => TextFormat.Html;
    public override TextFormat OutputFormat => TextFormat.Text;
    public string Footer { get; set; }
    public HeaderFooterFormat FooterFormat { get; set; }
    public string Header { get; set; }
    public HeaderFooterFormat HeaderFormat { get; set; }

    /// <summary>
    /// Records an opened tag. Unknown ids are not tracked, so an unrecognized tag never becomes the
    /// innermost tag that decides how text is formatted.
    /// </summary>
    static void Push(ICollection<HtmlTagId> stack, HtmlTagId id)
    {
        if (id != HtmlTagId.Unknown) stack.Add(id);
    }

    /// <summary>
    /// Removes the most recent matching entry, searching from the top down, so mismatched nesting
    /// still closes the right tag: with [Body, Div, B], popping Div leaves [Body, B]. An end tag
    /// with no matching entry leaves the stack unchanged.
    /// </summary>
    static void Pop(IList<HtmlTagId> stack, HtmlTagId id)
    {
        int i;

        if (id == HtmlTagId.Unknown)
            return;

        for (i = stack.Count; i > 0; i--)
        {
            if (stack[i - 1] == id)
            {
                stack.RemoveAt(i - 1);
                return;
            }
        }
    }

    /// <summary>
    /// Current blockquote depth. It is kept on the instance and reset at the start of each
    /// conversion.
    /// </summary>
    int blockQuoteLevel;

    public override void Convert(TextReader reader, TextWriter writer)
    {
        if (reader == null)
            throw new ArgumentNullException(nameof(reader));

        if (writer == null)
            throw new ArgumentNullException(nameof(writer));
        blockQuoteLevel = 0;
        // An Html header goes through a fresh converter rather than this one. The new instance has
        // no Header or Footer, so it does not recurse. As with any input, its text only appears if
        // the header contains a body tag.
        if (!string.IsNullOrEmpty(Header))
        {
            if (HeaderFormat == HeaderFooterFormat.Html)
            {
                HtmlToPrettyTextConverter headerConverter = new HtmlToPrettyTextConverter();
                using (var stringReader = new StringReader(Header))
                {
                    headerConverter.Convert(stringReader, writer);
                }
            }
            else
            {
                writer.Write(Header);
            }
        }

        // ignore is the stack of open tags, and its top picks how data is formatted. imgSrc holds
        // the href of the current link until its end tag.
        var tokenizer = new HtmlTokenizer(reader);
        var ignore = new List<HtmlTagId>();
        bool invisible = false;
        string imgSrc = string.Empty;

        while (tokenizer.ReadNextToken(out var token))
        {
            // Tokens before the body tag, such as head content, are skipped entirely. From the
            // body tag on, every token is processed, and the body tag itself is then pushed like
            // any other start tag.
            if (!invisible && token.Kind == HtmlTokenKind.Tag && token is HtmlTagToken tag && tag.Id == HtmlTagId.Body)
                invisible = true;

            if (invisible)
            {
                // Only tag tokens are handled in this switch, and they end in continue. Other
                // token kinds fall through to the data check below.
                switch (token.Kind)
                {
                    case HtmlTokenKind.Tag:
                        var tagToken = (HtmlTagToken)token;

                        // Self-closing tags and void elements are never pushed or popped, since
                        // they have no end tag to balance the stack.
                        if (tagToken.IsEmptyElement || tagToken.Id.IsEmptyElement())
                        {
                            // Each new line starts with the current quote prefix, e.g. ">> "
                            // inside two blockquotes.
                            if (tagToken.Id == HtmlTagId.Br || tagToken.Id == HtmlTagId.P)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }
                            else if (tagToken.Id == HtmlTagId.Image)
                            {
                                // An image is rendered as its alt text; without alt it produces
                                // nothing.
                                var altAttribute = tagToken.Attributes.Where(attr => attr.Id == HtmlAttributeId.Alt).FirstOrDefault();
                                if (altAttribute != null)
                                    writer.Write(altAttribute.Value);
                            }
                        }
                        else if (tagToken.IsEndTag)
                        {
                            if (tagToken.Id == HtmlTagId.P)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }
                            else if (tagToken.Id == HtmlTagId.BlockQuote)
                            {
                                // The guard keeps a stray end tag from driving the level negative,
                                // which would make the String constructor in GetPrefix throw.
                                if (blockQuoteLevel > 0)
                                    blockQuoteLevel--;
                            }
                            else if (tagToken.Id == HtmlTagId.Div)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }
                            else if (tagToken.Id == HtmlTagId.LI)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }
                            else if (tagToken.Id == HtmlTagId.A)
                            {
                                // Appends the link target after the link text, e.g. <a
                                // href="x">site</a> gives "site (x)". It then clears the target so
                                // a later link without href does not reuse it.
                                if (!string.IsNullOrEmpty(imgSrc))
                                {
                                    writer.Write($" ({imgSrc})");
                                    imgSrc = string.Empty;
                                }
                            }
                            else if (tagToken.Id == HtmlTagId.Table)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }
                            else if (tagToken.Id == HtmlTagId.TR)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }

                            Pop(ignore, tagToken.Id);
                        }
                        else
                        {
                            if (tagToken.Id == HtmlTagId.P)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }
                            else if (tagToken.Id == HtmlTagId.BlockQuote)
                            {
                                // The level is raised before the prefix is written, so the first
                                // quoted line already carries the extra '>'.
                                blockQuoteLevel++;
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }

                            else if (tagToken.Id == HtmlTagId.A)
                            {
                                // A link without href leaves imgSrc as it was.
                                var hrefAttribute = tagToken.Attributes.Where(attr => attr.Id == HtmlAttributeId.Href).FirstOrDefault();
                                if (hrefAttribute != null)
                                    imgSrc = hrefAttribute.Value;
                            }
                            else if (tagToken.Id == HtmlTagId.Table)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }
                            else if (tagToken.Id == HtmlTagId.TR)
                            {
                                writer.WriteLine();
                                writer.Write(GetPrefix());
                            }

                            Push(ignore, tagToken.Id);
                        }
                        continue;
                }
            }

            if (invisible && token.Kind == HtmlTokenKind.Data)
            {
                var data = (HtmlDataToken)token;

                // Text outside any tracked tag is dropped, and so is whitespace-only text.
                if (ignore.Count == 0 || string.IsNullOrWhiteSpace(data.Data))
                    continue;

                switch (ignore[ignore.Count - 1])
                {
                    case HtmlTagId.Head:
                        continue;
                    case HtmlTagId.Meta:
                        continue;
                    case HtmlTagId.Tfoot:
                        continue;
                    case HtmlTagId.Title:
                        continue;
                    case HtmlTagId.H1:
                    case HtmlTagId.H2:
                    case HtmlTagId.H3:
                        // H1 to H3 text is framed by lines of asterisks as long as the text: "Hi"
                        // becomes "**", "Hi", "**", each followed by a newline and the quote
                        // prefix.
                        writer.Write(new string('*', data.Data.Length));
                        writer.WriteLine();
                        writer.Write(GetPrefix());
                        writer.Write(data.Data);
                        writer.WriteLine();
                        writer.Write(GetPrefix());
                        writer.Write(new string('*', data.Data.Length));
                        writer.WriteLine();
                        writer.Write(GetPrefix());
                        continue;
                    case HtmlTagId.Div:
                        writer.Write(data.Data);
                        continue;
                    case HtmlTagId.LI:
                        // List items get a "* " bullet; the newline comes from the LI end tag.
                        writer.Write("* ");
                        writer.Write(data.Data);
                        continue;
                    case HtmlTagId.B:
                    case HtmlTagId.Strong:
                        // Bold text is wrapped as "* text *".
                        writer.Write("* ");
                        writer.Write(data.Data);
                        writer.Write(" *");
                        continue;
                    case HtmlTagId.A:
                        writer.Write(data.Data);
                        continue;
                    case HtmlTagId.TH:
                        // Cells are separated by three trailing spaces; rows end at the TR end
                        // tag.
                        writer.Write($"{data.Data}   ");
                        continue;
                    case HtmlTagId.TD:
                        writer.Write($"{data.Data}   ");
                        continue;
                    default:
                        // Other text loses its newlines and tabs, so source formatting does not
                        // break lines. Line breaks come only from the tags handled above.
                        var cleanedData = data.Data.Replace("\n", "").Replace("\t", "");
                        writer.Write(cleanedData);
                        break;
                }
            }
        }
        // The footer is handled like the header, after all body tokens.
        if (!string.IsNullOrEmpty(Footer))
        {
            if (FooterFormat == HeaderFooterFormat.Html)
            {
                HtmlToPrettyTextConverter footerConverter = new HtmlToPrettyTextConverter();
                using (var stringReader = new StringReader(Footer))
                {
                    footerConverter.Convert(stringReader, writer);
                }
            }
            else
            {
                writer.Write(Footer);
            }
        }
    }

    /// <summary>
    /// Returns blockQuoteLevel '&gt;' characters plus a space, e.g. "&gt;&gt; " at level 2, or an
    /// empty string at level 0.
    /// </summary>
    private string GetPrefix()
    {
        string prefix = new String('>', blockQuoteLevel);
        if (blockQuoteLevel > 0)
        {
            prefix += " ";
        }
        return prefix;
    }
}
