/*
 * Turns one MimeKit TextPart into an HTML string.
 */
using MailKit;
using MimeKit;
using System.Linq.Expressions;

namespace OfficeSuite.Mail.Core.Mime;
public interface ITextPartToHtmlConverter
{
    string ConvertToHtml(TextPart textPart);
}
