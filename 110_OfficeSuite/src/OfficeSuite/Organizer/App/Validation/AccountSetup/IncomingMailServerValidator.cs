/*
 * Validates the incoming server page. It keeps the shared mail-server rules for address, port
 * range and username, and adds a check that an account type other than Unknown is selected.
 */
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;

namespace OfficeSuite.Organizer.App.Validation.AccountSetup
{
    public class IncomingMailServerValidator : MailServerValidator<IncomingMailServerViewModel>, IIncomingMailServerValidator
    {
        public IncomingMailServerValidator(MiraLor.Localization.ILocalization localization) : base(localization)
        {
        }

        public override void InitializeRules()
        {
            // Registers the inherited address, port and username rules first; leaving this call
            // out would leave only the type check.
            base.InitializeRules();
            Rules.Add("IncomingMail", LStr("FieldRequired"), (IncomingMailServerViewModel vm) => vm.IncomingMail.EnumValue != MailAccountType.Unknown);
        }
    }
}
