/*
 * Authentication details for one direction of a mail account. The direction fixed at construction
 * chooses between the incoming and outgoing user name, password and authentication flag. The OAuth
 * flag and access tokens come from the base class.
 */
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core
{
	internal class MailAuthenticationInfo : AuthenticationInfo
	{
		/// <summary>
		/// Only Incoming selects the incoming variant in the properties below; any other value
		/// selects the outgoing one.
		/// </summary>
		private readonly MailConnectionDirection direction;
		private readonly IAccountCredentials accountCredentials;
		private readonly IAccountSettingsService accountSettingsService;

		public MailAuthenticationInfo(
			MailConnectionDirection direction,
			IAccountCredentials accountCredentials,
			IAccessToken accessTokenSource,
			IAccountSettingsService accountSettingsService)
			: base(accountSettingsService, accessTokenSource, accountCredentials)
		{
			this.direction = direction;
			this.accountCredentials = accountCredentials;
			this.accountSettingsService = accountSettingsService;
		}

		/// <summary>
		/// This is read from account settings on every access, unlike the base class's OAuth flag,
		/// which is cached after the first read.
		/// </summary>
		public override bool RequiresAuthentication =>
					this.direction == MailConnectionDirection.Incoming
						? this.accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.IncomingRequiresAuthentication)
						: this.accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.OutgoingRequiresAuthentication);

		public override string UserName =>
					this.direction == MailConnectionDirection.Incoming
						? this.accountCredentials.IncomingUsername
						: this.accountCredentials.OutgoingUsername;

		public override string Password =>
					this.direction == MailConnectionDirection.Incoming
						? this.accountCredentials.IncomingPassword
						: this.accountCredentials.OutgoingPassword;
	}
}
