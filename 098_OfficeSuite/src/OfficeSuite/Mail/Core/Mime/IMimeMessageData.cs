/*
 * Header-level data for building a MimeKit message: ids, subject, references, MimeKit importance,
 * and extra headers as a read-only map.
 */
using System.Collections.Generic;
using MimeKit;

namespace OfficeSuite.Mail.Core.Mime;

public interface IMimeMessageData
{
    string MessageId { get; }
    string InReplyTo { get; }
    string Subject { get; }
    IEnumerable<string> References { get; }
    MessageImportance Importance { get; }
    IReadOnlyDictionary<string, string> AdditionalHeaders { get; }
}
