/*
 * Validates the outgoing-server step using only the inherited address, port and username rules.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Wpf.ViewModels.AccountSetup;

namespace GalreRex.Mail.Wpf.Validation.AccountSetup
{
	public class OutgoingMailServerValidator : MailServerValidator<OutgoingMailServerViewModel>, IOutgoingMailServerValidator
	{
		public OutgoingMailServerValidator(ILocalization localization) : base(localization)
		{
		}
	}
}
