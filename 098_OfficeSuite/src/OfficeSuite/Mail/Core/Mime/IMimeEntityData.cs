/*
 * The MimeKit pieces of a message: attachments, linked resources and text bodies.
 */
using System.Collections.Generic;
using MimeKit;

namespace OfficeSuite.Mail.Core.Mime;

public interface IMimeEntityData
{
    IEnumerable<MimeEntity> Attachments { get; }
    IEnumerable<MimeEntity> LinkedResources { get; }
    IEnumerable<TextPart> Bodies { get; }
}
