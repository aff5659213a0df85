/*
 * Backs the outgoing mail server form, starting from automatic socket security and a default port
 * of 465.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Common.AccountSetup;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Wpf.Controls.DialogHost;
using System.Runtime.CompilerServices;

namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
    public class OutgoingMailServerViewModel : MailServerViewModel<OutgoingMailServerViewModel>, IMailServerConfig
	{
		private const MailSecureSocketOptions DefaultOutgoingSecurityType = MailSecureSocketOptions.Auto;
		private const int SecureSmtpPort = 465;
		private const int NonSecureSmtpPort = 25;
		private const int DefaultOutgoingPort = 465;

        public OutgoingMailServerViewModel(IOutgoingMailServerValidator validator, ILocalization localization)
			: base(validator, localization, DefaultOutgoingSecurityType)
		{
			// The default port is set while UpdatingPortInternally is raised, and the flag is
			// cleared at once, so later port edits run with it false.
			UpdatingPortInternally = true;
			ServerPort = DefaultOutgoingPort;
			UpdatingPortInternally = false;
		}

		private void UpdateOutgoingPort()
		{			  
			
		}

		protected override void SetSecurityType()
		{
			UpdateOutgoingPort();
		}
	}
}
