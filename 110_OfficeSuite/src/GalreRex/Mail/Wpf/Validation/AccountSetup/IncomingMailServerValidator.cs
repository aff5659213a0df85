/*
 * Validates the incoming-server step by keeping the shared address, port and username rules from
 * MailServerValidator and adding one rule that a mail account type other than Unknown is selected.
 */
using MiraLor.Localization;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Common.Enums;
using GalreRex.Mail.Wpf.ViewModels.AccountSetup;

namespace GalreRex.Mail.Wpf.Validation.AccountSetup
{
	public class IncomingMailServerValidator : MailServerValidator<IncomingMailServerViewModel>, IIncomingMailServerValidator
	{
		public IncomingMailServerValidator(ILocalization localization) : base(localization)
		{
		}

		public override void InitializeRules()
		{
			// The base call has to come first, or the server address, port and username rules
			// would be missing for the incoming server.
			base.InitializeRules();
			Rules.Add<IncomingMailServerViewModel>(nameof(IncomingMailServerViewModel.IncomingMail), LStr("FieldRequired"), vm => vm.IncomingMail.EnumValue != MailAccountType.Unknown);
		}
	}
}
