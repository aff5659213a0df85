using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Core;

/// <summary>
/// Carries the mail account type that the account scope's registrations branch on. It is fixed at construction.
/// </summary>
public class MailAccountScopeRegistrationContext
{
	public MailAccountScopeRegistrationContext(MailAccountType mailAccountType)
	{
		this.MailAccountType = mailAccountType;
	}

	public MailAccountType MailAccountType { get; }
}
