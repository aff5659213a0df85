/*
 * Produces one MimeKit MimeMessage from what the implementer holds.
 */
using MimeKit;

namespace OfficeSuite.Mail.Core.Mime;

public interface IMimeMessageBuilder
{
    MimeMessage Build();
}
