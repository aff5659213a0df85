/*
 * Applies only the shared mail-server rules to the outgoing server view model, since
 * InitializeRules is not overridden here.
 */
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Organizer.App.ViewModels.AccountSetup;

namespace OfficeSuite.Organizer.App.Validation.AccountSetup
{
    public class OutgoingMailServerValidator : MailServerValidator<OutgoingMailServerViewModel>, IOutgoingMailServerValidator
    {
        public OutgoingMailServerValidator(MiraLor.Localization.ILocalization localization) : base(localization)
        {
        }
    }
}
