/*
 * Describes a flag change for a set of messages: the message ids, the flags, and the operation to
 * apply.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Mail.Common.Messages;

public class MailMessageFlagsChanging
{
	public IEnumerable<int> MessageIds { get; set; }
	public MailMessageFlags Flags { get; set; }
	public FlagOperation Operation { get; set; }
}
