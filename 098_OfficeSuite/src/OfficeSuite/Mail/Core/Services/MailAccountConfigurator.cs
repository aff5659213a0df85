/*
 * Saves a mail account's setup into the account settings store and into credential storage.
 * Configure treats the passed configuration as a MailAccountConfiguration and adds the Mail bit to
 * the stored account type. It then writes incoming and outgoing server settings, the address,
 * credentials, authentication flags, display name, certificate exceptions, the sent-folder
 * setting, the creation time and signature ids, and returns true.
 */
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core.Services
{
	public class MailAccountConfigurator : IAccountConfigurator
	{
		private readonly ICertificatesSettingsHelper certificatesSettingsHelper;
		private readonly IAccountCredentials accountCredentials;
		private readonly IAccountSettingsService accountSettingsService;

		public MailAccountConfigurator(IAccountSettingsService accountSettingsService, ICertificatesSettingsHelper certificatesSettingsHelper, IAccountCredentials accountCredentials)
		{
			this.certificatesSettingsHelper = certificatesSettingsHelper;
			this.accountCredentials = accountCredentials;
			this.accountSettingsService = accountSettingsService;
		}

		public bool Configure(IAccountConfiguration config)
		{
			// With `as`, any other configuration type gives null, and the direct member accesses
			// below then throw, so callers must pass a MailAccountConfiguration.
			var mailConfiguration = config as MailAccountConfiguration;

			var accountType = accountSettingsService.GetValue(AccountSettingsDefinitions.AccountType);
			// OR keeps any account-type bits already stored, so adding Mail never clears another
			// type.
			accountType |= AccountType.Mail;
			accountSettingsService.SetValue(AccountSettingsDefinitions.AccountType, accountType);

			accountSettingsService.SetValue(MailAccountSettingsDefinitions.MailAccountType, mailConfiguration.MailAccountType);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingSecureConnection, mailConfiguration.MailSettings.IncomingSettings.ServerSettings.SocketOptions);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingServerAddress, mailConfiguration.MailSettings.IncomingSettings.ServerSettings.ServerAddress);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingServerPort, mailConfiguration.MailSettings.IncomingSettings.ServerSettings.ServerPort);

			accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingSecureConnection, mailConfiguration.MailSettings.OutgoingSettings.ServerSettings.SocketOptions);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingServerAddress, mailConfiguration.MailSettings.OutgoingSettings.ServerSettings.ServerAddress);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingServerPort, mailConfiguration.MailSettings.OutgoingSettings.ServerSettings.ServerPort);

			// The address is stored in lower case using the invariant culture, or as null when no
			// address is given.
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.MailAddress, mailConfiguration?.MailAddress?.ToLowerInvariant());

			if (!mailConfiguration.NoCredentials)
			{
				string incomingPassword;
				string outgoingPassword;

				// When an access token is already stored, both passwords are saved as empty
				// strings while the usernames are still saved.
				if (!string.IsNullOrEmpty(accountSettingsService.GetValue(AccountSettingsDefinitions.AccessToken)))
				{
					incomingPassword = string.Empty;
					outgoingPassword = string.Empty;
				}
				else
				{
					incomingPassword = mailConfiguration?.IncomingPassword;
					outgoingPassword = mailConfiguration?.OutgoingPassword;
				}

				// Null usernames and passwords are stored as empty strings.
				accountCredentials.SaveIncomingCredentials(mailConfiguration?.IncomingUsername ?? string.Empty, incomingPassword ?? string.Empty);
				accountCredentials.SaveOutgoingCredentials(mailConfiguration?.OutgoingUsername ?? string.Empty, outgoingPassword ?? string.Empty);
			}

			accountSettingsService.SetValue(MailAccountSettingsDefinitions.IncomingRequiresAuthentication, mailConfiguration.IncomingRequiresAuthentication);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.OutgoingRequiresAuthentication, mailConfiguration.OutgoingRequiresAuthentication);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.DisplayName, mailConfiguration?.DisplayName ?? string.Empty);
			// Permanent and session certificate exceptions go to separate helper calls, and each
			// is added only when its list is present.
			if (mailConfiguration.ExcludedCertificatesPermanent != null)
			{
				certificatesSettingsHelper.AddAllowedUntrustedCertificatesPermanent(mailConfiguration.ExcludedCertificatesPermanent);
			}
			if (mailConfiguration.ExcludedCertificatesSession != null)
			{
				certificatesSettingsHelper.AddAllowedUntrustedCertificatesSession(mailConfiguration.ExcludedCertificatesSession);
			}

			// Falls back to true when the settings chain yields null.
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.CanAppendToSentFolder, mailConfiguration?.MailSettings?.IncomingSettings.SaveSent ?? true);
			// The creation time is taken in UTC at the moment of this call and replaces any
			// earlier value on every call.
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.AccountCreatedDateUTC, DateTime.UtcNow);

			accountSettingsService.SetValue(MailAccountSettingsDefinitions.NewMailSignatureId, mailConfiguration.NewMailSignatureId);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.ReplySignatureId, mailConfiguration.ReplySignatureId);
			accountSettingsService.SetValue(MailAccountSettingsDefinitions.ForwardSignatureId, mailConfiguration.ForwardSignatureId);

			return true;
		}
	}
}
