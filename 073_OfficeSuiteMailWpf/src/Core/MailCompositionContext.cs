using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Common.Data;

using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Mail.Wpf.Core;

/// <summary>
/// Everything a compose window needs: sending account, the message replied to, the draft, and
/// attached messages.
/// </summary>
public class MailCompositionContext
{
	public Account OutgoingAccount { get; set; }
	public AccountItem InReplyOfMessage { get; set; }
	public AccountItem NewMessage { get; set; }
	/// <summary>
	/// Defaults to empty rather than null, so it can be enumerated without a check.
	/// </summary>
	public IEnumerable<AccountItem> Rfc822Messages { get; set; } = Enumerable.Empty<AccountItem>();

	public MailComposeType MailComposeType { get; set; } = MailComposeType.New;

	public bool ShouldAskToSaveWithoutChanges { get; set; } = false;
	// These metadata are set from an already saved draft from an open in design action
	public ICompositionMetadata CompositionMetadata { get; set; }
}
