/*
 * Detects whether a string looks like HTML using a regular expression, and converts plain text to
 * HTML with MimeKit's TextToHtml.
 */
using System.Text.RegularExpressions;

using MimeKit.Text;

using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Mime;

internal class PlainTextToHtmlConverter : IPlainTextToHtmlConverter
{
    /// <summary>
    /// Matches either a tag that looks self-closing or starts with br, hr, input, wbr or a comment,
    /// or an opening tag followed later by its matching close tag through the \1 backreference.
    /// </summary>
    private const string htmlPattern = @"<(?=.*? .*?\/ ?>|br|hr|input|!--|wbr)[a-z]+.*?>|<([a-z]+).*?<\/\1>";

    public bool IsHtml(string text)
    {
        var isHtml = false;

        if (!string.IsNullOrEmpty(text))
        {
            isHtml = Regex.IsMatch(text, htmlPattern);
        }

        return isHtml;
    }

    /// <summary>
    /// Null or empty input is returned unchanged. Otherwise the flag sets OutputHtmlFragment on the
    /// converter.
    /// </summary>
    public string Convert(string plainText, bool isOutputHtmlFragment = false)
    {
        var convertedText = plainText;
        if (!string.IsNullOrEmpty(plainText))
        {
            var textConverter = new TextToHtml
            {
                OutputHtmlFragment = isOutputHtmlFragment
            };

            convertedText = textConverter.Convert(plainText);
        }

        return convertedText;
    }
}
